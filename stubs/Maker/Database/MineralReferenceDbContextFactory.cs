// Stand-in for the maker's NanoMineral database (opens the mineral reference database): not the real product.
using NanoMineralModel.LogicMigrations;

namespace Fei.Applications.NanoMineral.Database
{
    /// <summary>Opens the local copy of the mineral reference database (<see cref="DataLocation"/>).</summary>
    public class MineralReferenceDbContextFactory : XRayDbContextFactory
    {
        public MineralReferenceDbContextFactory(MigratorService.MigratorService migratorService, ILogicMigration logicMigration)
            : base(DataLocation.GetReferenceDbFilePath(), migratorService, logicMigration, null)
        {
        }
    }
}
