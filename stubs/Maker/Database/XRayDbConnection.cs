// Stand-in for the maker's NanoMineral database (connection to a database file): not the real product.
using System;
using Nano.Utils.Common.Databases;

namespace Fei.Applications.NanoMineral.Database
{
    /// <summary>The open database file; a read-write connection holds the file's lock until closed.</summary>
    public class XRayDbConnection : IDisposable
    {
        private readonly bool holdsLock;

        public XRayDbConnection(string filePath, DbConnectMode mode)
        {
            FilePath = filePath;
            holdsLock = mode == DbConnectMode.ReadWrite;
            if (holdsLock)
            {
                DatabaseFileLocks.Acquire(filePath);
            }

            IsOpen = true;
        }

        public string FilePath { get; }

        public bool IsOpen { get; private set; }

        public void Close()
        {
            if (IsOpen && holdsLock)
            {
                DatabaseFileLocks.Release(FilePath);
            }

            IsOpen = false;
        }

        public void Dispose()
        {
            Close();
        }
    }
}
