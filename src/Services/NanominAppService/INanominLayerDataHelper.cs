using Maps.Plugins.Interfaces;

namespace Maps.Analytics.Plugin.Services.NanominAppService
{
    /// <summary>
    /// Resolves paths for data that belongs to an MRE project.
    /// </summary>
    public interface INanominLayerDataHelper
    {
        /// <summary>
        /// Given a tile layer that is associated with an MRE project, get full path to the data associated with the tile set
        /// </summary>
        string GetDataPath(ILayer tileLayer);

        /// <summary>
        /// Given two absolute paths, returns the relative path to startingDirectory that would give the path to targetDirectory
        /// </summary>
        string GetRelativePath(string targetDirectory, string startingDirectory);
    }
}
