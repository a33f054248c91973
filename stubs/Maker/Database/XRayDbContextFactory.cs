// Stand-in for the maker's NanoMineral database (opens one database file): not the real product.
using System.IO;
using Fei.Applications.NanoMineral.Database.Fluent;
using Fei.Applications.NanoMineral.Database.Fluent3;
using NanoMineralModel.LogicMigrations;
using Nano.Utils.Common.Databases;

namespace Fei.Applications.NanoMineral.Database
{
    /// <summary>Opens a database file; a new file gets the BSE calibration references of its seed database.</summary>
    public class XRayDbContextFactory : IXRayDbContextFactory
    {
        private readonly MigratorService.MigratorService migratorService;
        private readonly ILogicMigration logicMigration;
        private readonly string seedDatabaseFile;

        public XRayDbContextFactory(string databaseFile, MigratorService.MigratorService migratorService,
            ILogicMigration logicMigration, string seedDatabaseFile)
        {
            DatabaseFile = databaseFile;
            this.migratorService = migratorService;
            this.logicMigration = logicMigration;
            this.seedDatabaseFile = seedDatabaseFile;
        }

        public string DatabaseFile { get; }

        public bool DatabaseFileExists => File.Exists(DatabaseFile);

        public void MigrateToLatest()
        {
            var content = DatabaseFileExists ? XRayDatabaseContent.Load(DatabaseFile) : CreateEmpty();
            migratorService.MigrateToLatest(DatabaseFile, content);
            logicMigration?.Apply(content);
            content.Save(DatabaseFile);
        }

        public IXRayDbContext Connect(DbConnectMode mode)
        {
            if (!DatabaseFileExists)
            {
                throw new FileNotFoundException("Database file not found; migrate it first.", DatabaseFile);
            }

            return new XRayDbContext(DatabaseFile, mode);
        }

        /// <summary>Drops every read-write lock held on database files.</summary>
        public static void ReleaseXrayDatabaseLocks()
        {
            DatabaseFileLocks.ReleaseAll();
        }

        private XRayDatabaseContent CreateEmpty()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(DatabaseFile)));
            var content = new XRayDatabaseContent();
            if (seedDatabaseFile != null && File.Exists(seedDatabaseFile))
            {
                content.BseCalibrationList.AddRange(XRayDatabaseContent.Load(seedDatabaseFile).BseCalibrationList);
            }

            return content;
        }
    }
}
