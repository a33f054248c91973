// Stand-in for the maker's NanoMineral database (factory of measurement database factories): not the real product.
using System.IO;
using NanoMineralModel.LogicMigrations;

namespace Fei.Applications.NanoMineral.Database
{
    public class XRayDbContextFactoryFactory : IXRayDbContextFactoryFactory
    {
        public const string MeasurementDbFileName = "xray.db";

        private readonly ILogicMigration logicMigration;
        private readonly MigratorService.MigratorService migratorService;

        public XRayDbContextFactoryFactory(ILogicMigration logicMigration, MigratorService.MigratorService migratorService)
        {
            this.logicMigration = logicMigration;
            this.migratorService = migratorService;
        }

        public IXRayDbContextFactory CreateFactoryForEmptyMeasurementDb(string directory, string seedDatabaseFile)
        {
            return new XRayDbContextFactory(Path.Combine(directory, MeasurementDbFileName), migratorService, logicMigration,
                seedDatabaseFile ?? DataLocation.GetReferenceDbFilePath());
        }
    }
}
