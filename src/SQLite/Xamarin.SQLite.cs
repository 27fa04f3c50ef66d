/*
 * Holds a result record for creating several tables and a connection subclass that hands out a
 * per-connection lock.
 */
using System;
using System.Threading;
using System.Collections.Generic;
using Result = System.Int32;
using System.Linq.Expressions;

namespace SQLite
{
    /// <summary>
    /// Represents the result of performing multiple table creation.
    /// </summary>
    public class CreateTablesResult
    {
        /// <summary>
        /// Gets the sequence of tables and the respective creation result.
        /// </summary>
        /// <value>An associative array of pairs, with the corresponding <see cref="System.Type">table</see> as the key, and the integer result as value.</value>
        public System.Collections.Generic.Dictionary<System.Type, int> Results { get; private set; }

        internal CreateTablesResult ()
        {
            Results = new System.Collections.Generic.Dictionary<System.Type, int> ();
        }
    }

    internal class SQLiteConnectionWithLock : SQLiteConnection
    {
        readonly object _lockPoint = new object();

        /// <summary>
        /// Opens with the path, open flags and tick-storage setting taken from the connection
        /// string.
        /// </summary>
        public SQLiteConnectionWithLock (SQLiteConnectionString connectionString, SQLiteOpenFlags openFlags)
            : base (connectionString.DatabasePath, openFlags, connectionString.StoreDateTimeAsTicks)
        {
        }

        /// <summary>
        /// Blocks until this connection's lock object is free; use in a using block so the lock is
        /// released. Monitor is reentrant, so the same thread may nest calls.
        /// </summary>
        public IDisposable Lock()
        {
            return new LockWrapper (_lockPoint);
        }

        private class LockWrapper : IDisposable
        {
            object _lockPoint;

            public LockWrapper (object lockPoint)
            {
                _lockPoint = lockPoint;
                Monitor.Enter (_lockPoint);
            }

            /// <summary>
            /// Must run exactly once, on the thread that took the lock; otherwise Monitor.Exit
            /// throws SynchronizationLockException.
            /// </summary>
            public void Dispose ()
            {
                Monitor.Exit (_lockPoint);
            }
        }
    }
}
