/*
 * Opens a database in a directory, or checks whether a database file exists there.
 */
namespace Maps.Analytics.Plugin.Services.NanominDatabaseService
{
    public interface INanominDatabaseFactory
    {
        INanominDatabase Create(string directory);

        bool DatabaseFileExists(string directory);
    }
}
