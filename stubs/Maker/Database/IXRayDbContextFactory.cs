// Stand-in for the maker's NanoMineral database (opens one database file): not the real product.
namespace Fei.Applications.NanoMineral.Database
{
    public interface IXRayDbContextFactory
    {
        bool DatabaseFileExists { get; }

        /// <summary>Creates the database file if missing and brings it to the latest schema.</summary>
        void MigrateToLatest();

        IXRayDbContext Connect(DbConnectMode mode);
    }
}
