/*
 * Builds NanominDatabase instances for a data directory. Create migrates the measurement database
 * there to the latest schema and connects read-write, and the caller owns and disposes the result.
 * DatabaseFileExists only asks a fresh factory whether the file is present, without migrating or
 * connecting.
 */
using Fei.Applications.NanoMineral.Database;

namespace Maps.Analytics.Plugin.Services.NanominDatabaseService
{
    internal class NanominDatabaseFactory : INanominDatabaseFactory
    {
        private readonly IXRayDbContextFactoryFactory xRayDbContextFactoryFactory;

        public NanominDatabaseFactory(IXRayDbContextFactoryFactory xRayDbContextFactoryFactory)
        {
            this.xRayDbContextFactoryFactory = xRayDbContextFactoryFactory;
        }

        public INanominDatabase Create(string directory)
        {
            var dbContextFactory = xRayDbContextFactoryFactory.CreateFactoryForEmptyMeasurementDb(directory, null);
            dbContextFactory.MigrateToLatest();
            var context = dbContextFactory.Connect(DbConnectMode.ReadWrite);
            return new NanominDatabase(context);
        }

        public bool DatabaseFileExists(string directory)
        {
            var dbContextFactory = xRayDbContextFactoryFactory.CreateFactoryForEmptyMeasurementDb(directory, null);
            return dbContextFactory.DatabaseFileExists;
        }
    }
}
