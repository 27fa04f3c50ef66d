using System;
using System.IO;
using PrepaidMini.Database;

namespace PrepaidMini.Tests
{
    /// <summary>
    /// A PrepaidDatabase in a folder of its own, deleted afterwards.
    /// </summary>
    public abstract class TempDatabase : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "PrepaidMiniTests", Guid.NewGuid().ToString("N"));

        protected PrepaidDatabase Database { get; }

        protected TempDatabase()
        {
            Directory.CreateDirectory(folder);
            Database = new PrepaidDatabase(folder);
        }

        public void Dispose()
        {
            GC.Collect();
            GC.WaitForPendingFinalizers();
            try { Directory.Delete(folder, true); } catch (IOException) { }
        }
    }
}
