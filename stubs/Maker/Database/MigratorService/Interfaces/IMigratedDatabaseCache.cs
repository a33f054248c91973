// Stand-in for the maker's NanoMineral database (which files are migrated already): not the real product.
namespace Fei.Applications.NanoMineral.Database.MigratorService.Interfaces
{
    public interface IMigratedDatabaseCache
    {
        bool IsMigrated(string databaseFile, int schemaVersion);

        void SetMigrated(string databaseFile, int schemaVersion);
    }
}
