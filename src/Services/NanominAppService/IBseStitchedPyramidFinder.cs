/*
 * Finds the path of a tile layer's stitched BSE pyramid within a given pyramid folder.
 */
using Maps.Plugins.Interfaces;

namespace Maps.Analytics.Plugin.Services.NanominAppService
{
    public interface IBseStitchedPyramidFinder
    {
        string FindBsePyramidPath(ITileLayer tileLayer, string mapsPyramidDir);
    }
}
