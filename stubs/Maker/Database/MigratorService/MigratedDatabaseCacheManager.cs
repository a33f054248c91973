// Stand-in for the maker's NanoMineral database (which files are migrated already): not the real product.
using System;
using System.Collections.Generic;
using System.IO;
using Fei.Applications.NanoMineral.Database.MigratorService.Interfaces;

namespace Fei.Applications.NanoMineral.Database.MigratorService
{
    /// <summary>Remembers, for this process, the schema version each database file was migrated to.</summary>
    public class MigratedDatabaseCacheManager : IMigratedDatabaseCache
    {
        private readonly Dictionary<string, int> migratedVersions = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);

        public bool IsMigrated(string databaseFile, int schemaVersion)
        {
            lock (migratedVersions)
            {
                return migratedVersions.TryGetValue(Path.GetFullPath(databaseFile), out var version) && version == schemaVersion;
            }
        }

        public void SetMigrated(string databaseFile, int schemaVersion)
        {
            lock (migratedVersions)
            {
                migratedVersions[Path.GetFullPath(databaseFile)] = schemaVersion;
            }
        }
    }
}
