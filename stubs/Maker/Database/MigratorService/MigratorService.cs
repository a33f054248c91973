// Stand-in for the maker's NanoMineral database (schema migrations): not the real product.
using System.Collections.Generic;
using System.Linq;
using Fei.Applications.NanoMineral.Database.Fluent3;
using Fei.Applications.NanoMineral.Database.MigratorService.Interfaces;

namespace Fei.Applications.NanoMineral.Database.MigratorService
{
    /// <summary>Brings a database to the latest schema its providers know, skipping files the cache has seen migrated.</summary>
    public class MigratorService
    {
        private readonly IMigratedDatabaseCache migratedDatabaseCache;
        private readonly List<IMigratorProvider> providers = new List<IMigratorProvider>();

        public MigratorService(IMigratedDatabaseCache migratedDatabaseCache)
        {
            this.migratedDatabaseCache = migratedDatabaseCache;
        }

        public void AddProvider(IMigratorProvider provider)
        {
            providers.Add(provider);
        }

        public void MigrateToLatest(string databaseFile, XRayDatabaseContent content)
        {
            if (migratedDatabaseCache.IsMigrated(databaseFile, content.SchemaVersion))
            {
                return;
            }

            foreach (var provider in providers.OrderBy(p => p.TargetVersion).Where(p => p.TargetVersion > content.SchemaVersion))
            {
                provider.Migrate(content);
                content.SchemaVersion = provider.TargetVersion;
            }

            migratedDatabaseCache.SetMigrated(databaseFile, content.SchemaVersion);
        }
    }
}
