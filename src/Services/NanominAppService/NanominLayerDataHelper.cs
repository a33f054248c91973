using System;
using System.IO;
using Maps.Plugins.Interfaces;
using Maps.Plugins.Interfaces.Services;
using Maps.Analytics.Plugin.Properties;
using NanoMineralModel.Measurements.Maps;

namespace Maps.Analytics.Plugin.Services.NanominAppService
{
    internal class NanominLayerDataHelper : INanominLayerDataHelper
    {
        private readonly IConfigurationProvider configurationProvider;

        public NanominLayerDataHelper(IConfigurationProvider configurationProvider)
        {
            this.configurationProvider = configurationProvider;
        }

        public string GetDataPath(ILayer tileLayer)
        {
            string mapsProjectFolder = configurationProvider.GetPluginProjectFolder(PluginIds.AnalyticsPlugin);
            return MapsDataSource.GetDataPath(mapsProjectFolder, tileLayer.Guid.ToString());
        }

        /// <summary>
        /// Climbs from the starting directory until it appears in the target, adding one ..\ per
        /// step, e.g. target C:\a\b\c from C:\a\d gives ..\b\c.
        /// </summary>
        public string GetRelativePath(string targetDirectory, string startingDirectory)
        {
            string relativePath = string.Empty;
            // The test is a substring match, not a path-prefix check, and it throws if no ancestor
            // is found. The parent is cut at the last '\' or '/' whatever the platform, as the
            // paths are Windows paths.
            while (!targetDirectory.Contains(startingDirectory))
            {
                startingDirectory = startingDirectory.Substring(0, startingDirectory.LastIndexOfAny(new[] { '\\', '/' }));
                relativePath += @"..\";
            }

            targetDirectory = targetDirectory.Substring(startingDirectory.Length).TrimStart('\\');
            relativePath += targetDirectory;
            return relativePath;
        }
    }
}
