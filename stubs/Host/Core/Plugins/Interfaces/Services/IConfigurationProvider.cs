// Stand-in for the host application's plug-in API: not the real product.
namespace Maps.Plugins.Interfaces.Services
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    /// <summary>
    /// Stores plug-in settings (per installation) and layer data (per project and layer), and
    /// names the folders they live in.
    /// </summary>
    public interface IConfigurationProvider
    {
        /// <summary>
        /// The application data folder of this version.
        /// </summary>
        string CurrentVersionAppDataFullPath { get; }

        /// <summary>
        /// The name of this version's application data folder.
        /// </summary>
        string PerseusVersionAppDataDir { get; }

        /// <summary>
        /// Application data folders of earlier versions, newest first.
        /// </summary>
        IEnumerable<string> LegacyVersionAppDataDirs { get; }

        /// <summary>
        /// Registers a plug-in's settings under a name.
        /// </summary>
        void Register(Guid pluginGuid, string name);

        /// <summary>
        /// The plug-in's stored settings, or null.
        /// </summary>
        T GetSettings<T>(Guid pluginGuid, DataContractResolver resolver = null, IDataContractSurrogate surrogate = null) where T : class;

        void StoreSettings(Guid pluginGuid, object settings);

        /// <summary>
        /// The plug-in's stored data of a layer, or null.
        /// </summary>
        T GetLayerData<T>(Guid pluginGuid, ILayerPluginInfo layer, DataContractResolver resolver = null) where T : class;

        void StoreLayerData(Guid pluginGuid, ILayerPluginInfo layer, object data);

        /// <summary>
        /// The plug-in's folder in the current project.
        /// </summary>
        string GetPluginProjectFolder(Guid pluginGuid);

        /// <summary>
        /// The folder of a tile layer's acquired data in the current project.
        /// </summary>
        string GetTileLayerDataFolder(ITileLayer tileLayer);
    }
}
