// Stand-in for the host application's plug-in API: not the real product.
namespace Maps.Plugins.Services.Layers.DataCache
{
    using System;
    using Maps.Plugins.Interfaces;

    /// <summary>
    /// A plug-in's data of tile layers.
    /// </summary>
    public class TileLayerDataCache<T> : LayerDataCache<T>
        where T : class, new()
    {
        public TileLayerDataCache(Guid pluginGuid, IServiceLocator serviceLocator)
            : base(pluginGuid, serviceLocator)
        {
        }

        protected override bool Serves(ILayer layer) => layer is ITileLayer;
    }
}
