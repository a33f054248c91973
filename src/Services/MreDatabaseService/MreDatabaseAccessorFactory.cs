/*
 * Builds a new MRE database accessor on each Create call, with a database context factory that
 * sits on a freshly assembled migration pipeline. The pipeline pairs a logic migration backed by a
 * MineralService with a MigratorService that holds a migrated-database cache and two migrator
 * providers. The accessor brings the database to the latest version in its constructor, so each
 * Create call can trigger migration. Objects from one call are not reused by the next.
 */
using Fei.Applications.NanoMineral.Database;
using Fei.Applications.NanoMineral.Database.Fluent3.Provider;
using Nano.Utils.Common.Databases;
using NanoMineralModel.MineralDatabase;
using Fei.Applications.NanoMineral.Database.Fluent.Provider;
using Fei.Applications.NanoMineral.Database.MigratorService;
using NanoMineralModel.LogicMigrations;

namespace Maps.Analytics.Plugin.Services.MreDatabaseService
{
    public class MreDatabaseAccessorFactory:IMreDatabaseAccessorFactory
    {
        /// <summary>
        /// This is the only state the factory keeps. It is passed both to the logic migration and
        /// to the accessor.
        /// </summary>
        private INearbyMineralFinderService nearbyMineralFinderService;

        public MreDatabaseAccessorFactory(INearbyMineralFinderService nearbyMineralFinderService)
        {
            this.nearbyMineralFinderService = nearbyMineralFinderService;
        }

        public IMreDatabaseAccessor Create()
        {
            
            var mineralLiveTimeLogicMigrations = new MineralLiveTimeLogicMigration(new MineralService(nearbyMineralFinderService));
            var migratedDatabasesCache = new MigratedDatabaseCacheManager();
            var migratorService = new MigratorService(migratedDatabasesCache);
            var nanomin9_108_109Migration = new Fei.Applications.NanoMineral.Database.Fluent.Provider.MigratorProvider();
            var nanomin109MmToDatabase = new Fei.Applications.NanoMineral.Database.Fluent3.Provider.MigratorProvider();
            // The two providers are added to the migrator service in this order before it is
            // handed to the context factory.
            migratorService.AddProvider(nanomin9_108_109Migration);
            migratorService.AddProvider(nanomin109MmToDatabase);

            var mreDbContextFactory = new MineralReferenceDbContextFactory(migratorService, mineralLiveTimeLogicMigrations);
            return new MreDatabaseAccessor(mreDbContextFactory, nearbyMineralFinderService);
        }
    }
}
