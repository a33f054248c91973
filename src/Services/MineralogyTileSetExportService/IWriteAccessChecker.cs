/*
 * Reports whether the given directory can be written to.
 */
namespace Maps.Analytics.Plugin.Services.MineralogyTileSetExportService
{
    public interface IWriteAccessChecker
    {
        bool HasWriteAccess(string directory);
    }
}
