/*
 * Places a tile layer's analytics data in a subfolder of the project's analytics plugin folder,
 * named after the layer's GUID.
 */
using System.IO;
using Maps.Analytics.Plugin.Properties;
using Maps.Plugins.Interfaces;
using Maps.Plugins.Interfaces.Services;

namespace Maps.Analytics.Plugin.Services.AnalyticsDatasetStorageService
{
    public class AnalyticsDatasetStorageService : IAnalyticsDatasetStorageService
    {

        public string GetDataLocationForTileLayer(ITileLayer tileLayer, IConfigurationProvider projectConfigurationProvider)
        {
            string pluginProjectFolder = projectConfigurationProvider.GetPluginProjectFolder(PluginIds.AnalyticsPlugin);

            // The default GUID format starts with eight hex digits before the first hyphen, so a
            // layer with GUID 1a2b3c4d-... gets folder "1a2b3c4d".
            string guid = tileLayer.Guid.ToString().Substring(0, 8);
            return Path.Combine(pluginProjectFolder, guid);
        }
    }
}
