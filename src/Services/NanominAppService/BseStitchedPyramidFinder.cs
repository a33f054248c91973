/*
 * Finds the pyramid directory of a tile layer's reference channel. After checking the layer and
 * the parent directory, it lists the parent's immediate subdirectories and returns the first whose
 * path contains "CH" plus the channel index, throwing if none does.
 */
using System.IO;
using Maps.Plugins.Interfaces;
using Maps.Plugins.Services;

namespace Maps.Analytics.Plugin.Services.NanominAppService
{
    internal class BseStitchedPyramidFinder : IBseStitchedPyramidFinder
    {
        private SystemInterface.IO.IDirectory directoryWrapper => AnalyticsServices.Get<SystemInterface.IO.IDirectory>();

        public string FindBsePyramidPath(ITileLayer tileLayer, string mapsPyramidDir)
        {
            if (tileLayer == null)
            {
                throw new System.InvalidOperationException("Cannot find bse pyramid path for a null tile layer.");
            }

            if (!directoryWrapper.Exists(mapsPyramidDir))
            {
                throw new System.IO.DirectoryNotFoundException("Cannot find Bse pyramid path. Passed directory " + mapsPyramidDir + " doesn't exist.");
            }

            var bseIndex = tileLayer.ReferenceChannelIndex;
            var dirs = directoryWrapper.GetDirectories(mapsPyramidDir);

            foreach (var dir in dirs)
            {
                // This is a substring test on the full path. For index 1, a directory ending
                // "CH12" also matches, and whichever matching entry GetDirectories lists first is
                // returned.
                if (dir.Contains($"CH{bseIndex}"))
                {
                    return dir;
                }
            }

            throw new System.InvalidOperationException($"Failed to find pyramid for stitched channel {bseIndex}");
        }
    }
}
