// Stand-in for the maker's common utilities (locks on open database files): not the real product.
using System;
using System.Collections.Generic;
using System.IO;

namespace Nano.Utils.Common.Databases
{
    /// <summary>One writer a database file: a second read-write open of a locked file fails.</summary>
    public static class DatabaseFileLocks
    {
        private static readonly HashSet<string> lockedFiles = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        public static void Acquire(string databaseFile)
        {
            lock (lockedFiles)
            {
                if (!lockedFiles.Add(Path.GetFullPath(databaseFile)))
                {
                    throw new IOException("The database is already open for writing: " + databaseFile);
                }
            }
        }

        public static void Release(string databaseFile)
        {
            lock (lockedFiles)
            {
                lockedFiles.Remove(Path.GetFullPath(databaseFile));
            }
        }

        public static void ReleaseAll()
        {
            lock (lockedFiles)
            {
                lockedFiles.Clear();
            }
        }
    }
}
