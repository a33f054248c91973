// Stand-in for the host application's services (in memory, for an example host and tests): not the real product.
namespace Maps.Plugins.Services.Host
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Runtime.Serialization;
    using Maps.Plugins.Interfaces;
    using Maps.Plugins.Interfaces.Services;

    /// <summary>
    /// Keeps settings per plug-in and layer data per plug-in and layer in memory. The folders
    /// lie under the root folder it is given: &lt;root&gt;/&lt;version dir&gt; for this version's
    /// application data, &lt;root&gt;/&lt;legacy dir&gt; for earlier ones, &lt;root&gt;/Project for the project.
    /// </summary>
    public class ConfigurationProvider : IConfigurationProvider
    {
        private readonly string rootFolder;
        private readonly string[] legacyVersionDirNames;
        private readonly Dictionary<Guid, object> settings = new Dictionary<Guid, object>();
        private readonly Dictionary<Tuple<Guid, Guid>, object> layerData = new Dictionary<Tuple<Guid, Guid>, object>();

        public ConfigurationProvider(string rootFolder, string versionDirName = "Maps", params string[] legacyVersionDirNames)
        {
            this.rootFolder = rootFolder;
            PerseusVersionAppDataDir = versionDirName;
            this.legacyVersionDirNames = legacyVersionDirNames;
        }

        /// <summary>
        /// Names given to Register, by plug-in.
        /// </summary>
        public IDictionary<Guid, string> RegisteredPlugins { get; } = new Dictionary<Guid, string>();

        public string PerseusVersionAppDataDir { get; }

        public string CurrentVersionAppDataFullPath => Path.Combine(rootFolder, PerseusVersionAppDataDir);

        public IEnumerable<string> LegacyVersionAppDataDirs => legacyVersionDirNames.Select(d => Path.Combine(rootFolder, d)).ToList();

        public string ProjectFolder => Path.Combine(rootFolder, "Project");

        public void Register(Guid pluginGuid, string name)
        {
            RegisteredPlugins[pluginGuid] = name;
        }

        public T GetSettings<T>(Guid pluginGuid, DataContractResolver resolver = null, IDataContractSurrogate surrogate = null) where T : class
        {
            lock (settings)
            {
                return settings.TryGetValue(pluginGuid, out var value) ? value as T : null;
            }
        }

        public void StoreSettings(Guid pluginGuid, object value)
        {
            lock (settings)
            {
                settings[pluginGuid] = value;
            }
        }

        public T GetLayerData<T>(Guid pluginGuid, ILayerPluginInfo layer, DataContractResolver resolver = null) where T : class
        {
            lock (layerData)
            {
                return layer != null && layerData.TryGetValue(Tuple.Create(pluginGuid, layer.Guid), out var value) ? value as T : null;
            }
        }

        /// <summary>
        /// Stores the data; null removes it.
        /// </summary>
        public void StoreLayerData(Guid pluginGuid, ILayerPluginInfo layer, object data)
        {
            if (layer == null)
            {
                return;
            }

            lock (layerData)
            {
                var key = Tuple.Create(pluginGuid, layer.Guid);
                if (data == null)
                {
                    layerData.Remove(key);
                }
                else
                {
                    layerData[key] = data;
                }
            }
        }

        public string GetPluginProjectFolder(Guid pluginGuid)
        {
            return Path.Combine(ProjectFolder, pluginGuid.ToString());
        }

        public string GetTileLayerDataFolder(ITileLayer tileLayer)
        {
            return Path.Combine(ProjectFolder, "TileSets", tileLayer.Guid.ToString());
        }
    }
}
