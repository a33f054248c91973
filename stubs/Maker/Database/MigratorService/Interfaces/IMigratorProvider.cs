// Stand-in for the maker's NanoMineral database (one schema migration step): not the real product.
using Fei.Applications.NanoMineral.Database.Fluent3;

namespace Fei.Applications.NanoMineral.Database.MigratorService.Interfaces
{
    /// <summary>Migrates a database from an older schema to <see cref="TargetVersion"/>.</summary>
    public interface IMigratorProvider
    {
        int TargetVersion { get; }

        void Migrate(XRayDatabaseContent content);
    }
}
