/*
 * Saves and reads a relative path kept in a data folder under NanominBsePyramidInfoFileName.
 */
namespace Maps.Analytics.Plugin.Services.NanominDatabaseService
{
    public interface INanominBsePyramidInfo
    {
        string NanominBsePyramidInfoFileName { get; }

        void SaveRelativePath(string datadir, string relativePath);

        string ReadRelativePath(string datadir);
    }
}
