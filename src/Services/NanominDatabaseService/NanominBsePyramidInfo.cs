/*
 * Passes the saving and reading of the relative path to a BSE pyramid, and the name of the file
 * that holds it, straight through to the static MapsBsePyramidInfo members behind an interface.
 */
using Fei.Applications.NanoMineral.BasicTypes;

namespace Maps.Analytics.Plugin.Services.NanominDatabaseService
{
    public class NanominBsePyramidInfo : INanominBsePyramidInfo
    {
        public string NanominBsePyramidInfoFileName => Fei.Applications.NanoMineral.BasicTypes.MapsBsePyramidInfo.SavedFileName;

        public void SaveRelativePath(string datadir, string relativePath)
        {
            MapsBsePyramidInfo.SaveRelativePath(datadir, relativePath);
        }

        public string ReadRelativePath(string datadir)
        {
            return MapsBsePyramidInfo.ReadRelativePath(datadir);
        }
    }
}
