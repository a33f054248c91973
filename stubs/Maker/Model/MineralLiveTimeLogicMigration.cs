// Stand-in for the maker's NanoMineral model (live-time data migration): not the real product.
using Fei.Applications.NanoMineral.Database.Fluent3;
using NanoMineralModel.MineralDatabase;

namespace NanoMineralModel.LogicMigrations
{
    /// <summary>Runs once a database; this store holds no mineral spectra, so there are no live times to
    /// recompute and the run is only recorded.</summary>
    public class MineralLiveTimeLogicMigration : ILogicMigration
    {
        private const string Name = "MineralLiveTime";
        public MineralLiveTimeLogicMigration(MineralService mineralService)
        {
        }

        public void Apply(XRayDatabaseContent content)
        {
            if (!content.AppliedLogicMigrations.Contains(Name))
            {
                content.AppliedLogicMigrations.Add(Name);
            }
        }
    }
}
