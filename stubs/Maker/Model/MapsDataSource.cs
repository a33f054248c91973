// Stand-in for the maker's NanoMineral model (data folders of the host's tile sets): not the real product.
using System.IO;

namespace NanoMineralModel.Measurements.Maps
{
    public static class MapsDataSource
    {
        /// <summary>The data folder of a tile set inside the host project's plug-in folder, named after the first 8 characters of its id.</summary>
        public static string GetDataPath(string projectFolder, string tileSetId)
        {
            return Path.Combine(projectFolder, tileSetId.Substring(0, 8));
        }
    }
}
