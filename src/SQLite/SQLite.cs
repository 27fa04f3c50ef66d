/*
 * Declares flag enums for opening an SQLite connection and for creating tables; their members
 * combine with bitwise OR.
 */
using System;
using System.Collections.Concurrent;
using System.Linq.Expressions;

namespace SQLite
{
    [Flags]
    public enum SQLiteOpenFlags
    {
        ReadOnly = 0x00000001,
        ReadWrite = 0x00000002,
        Create = 0x00000004,
        NoMutex = 0x00008000,
        FullMutex = 0x00010000,
        SharedCache = 0x00020000,
        PrivateCache = 0x00040000,
        ProtectionComplete = 0x00100000,
        ProtectionCompleteUnlessOpen = 0x00200000,
        /// <summary>
        /// This value equals ProtectionComplete ORed with ProtectionCompleteUnlessOpen, so
        /// HasFlag(ProtectionComplete) is also true for it.
        /// </summary>
        ProtectionCompleteUntilFirstUserAuthentication = 0x00300000,
        ProtectionNone = 0x00400000,
    }

    [Flags]
    public enum CreateFlags
    {
        None = 0,
        ImplicitPK = 1,
        ImplicitIndex = 2,
        /// <summary>
        /// This member has the value 3, which sets both implicit flags.
        /// </summary>
        AllImplicit = ImplicitPK + ImplicitIndex,
        AutoIncPK = 4,
    }
}
