// Stand-in for the maker's NanoMineral basic types (where a data folder's BSE pyramid lies): not the real product.
using System.IO;

namespace Fei.Applications.NanoMineral.BasicTypes
{
    /// <summary>Keeps, in a small file of a data folder, the path of its BSE pyramid relative to that folder.</summary>
    public static class MapsBsePyramidInfo
    {
        public const string SavedFileName = "BsePyramidInfo.txt";

        /// <summary>Folder of the BSE pyramid inside an exported data folder.</summary>
        public const string BsePyramidFolder = "BsePyramid";

        public static void SaveRelativePath(string dataDirectory, string relativePath)
        {
            Directory.CreateDirectory(dataDirectory);
            File.WriteAllText(Path.Combine(dataDirectory, SavedFileName), relativePath);
        }

        public static string ReadRelativePath(string dataDirectory)
        {
            var file = Path.Combine(dataDirectory, SavedFileName);
            return File.Exists(file) ? File.ReadAllText(file).Trim() : null;
        }
    }
}
