// Stand-in for the host application's plug-in API: not the real product.
namespace Maps.Plugins.Services.Layers.DataCache
{
    using System;
    using System.Collections.Generic;
    using Maps.Plugins.Interfaces;
    using Maps.Plugins.Interfaces.Services;

    /// <summary>
    /// Keeps a plug-in's data per layer in memory, reads missing entries from the configuration
    /// provider and stores every new entry there.
    /// </summary>
    public abstract class LayerDataCache<T> : ILayerDataCache<T>
        where T : class, new()
    {
        private readonly Dictionary<Guid, T> cache = new Dictionary<Guid, T>();
        private readonly Guid pluginGuid;
        private readonly IServiceLocator serviceLocator;

        protected LayerDataCache(Guid pluginGuid, IServiceLocator serviceLocator)
        {
            this.pluginGuid = pluginGuid;
            this.serviceLocator = serviceLocator;
        }

        private IConfigurationProvider ConfigurationProvider => serviceLocator?.GetService<IConfigurationProvider>();

        public T GetParameters(ILayer layer)
        {
            if (!Serves(layer))
            {
                return null;
            }

            lock (cache)
            {
                if (!cache.TryGetValue(layer.Guid, out var parameters))
                {
                    parameters = ConfigurationProvider?.GetLayerData<T>(pluginGuid, layer);
                    if (parameters != null)
                    {
                        cache[layer.Guid] = parameters;
                    }
                }

                return parameters;
            }
        }

        public T GetOrCreateParameters(ILayer layer)
        {
            var parameters = GetParameters(layer);
            if (parameters == null && Serves(layer))
            {
                parameters = new T();
                SetParameters(layer, parameters);
            }

            return parameters;
        }

        public void SetParameters(ILayer layer, T parameters)
        {
            if (!Serves(layer))
            {
                return;
            }

            lock (cache)
            {
                cache[layer.Guid] = parameters;
            }

            ConfigurationProvider?.StoreLayerData(pluginGuid, layer, parameters);
        }

        public void RemoveParameters(ILayer layer)
        {
            if (layer == null)
            {
                return;
            }

            lock (cache)
            {
                cache.Remove(layer.Guid);
            }

            ConfigurationProvider?.StoreLayerData(pluginGuid, layer, null);
        }

        /// <summary>
        /// True for the kind of layer this cache keeps data for.
        /// </summary>
        protected abstract bool Serves(ILayer layer);
    }
}
