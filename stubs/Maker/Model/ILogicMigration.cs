// Stand-in for the maker's NanoMineral model (data migration after a schema migration): not the real product.
using Fei.Applications.NanoMineral.Database.Fluent3;

namespace NanoMineralModel.LogicMigrations
{
    public interface ILogicMigration
    {
        void Apply(XRayDatabaseContent content);
    }
}
