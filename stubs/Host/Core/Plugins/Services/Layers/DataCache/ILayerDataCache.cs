// Stand-in for the host application's plug-in API: not the real product.
namespace Maps.Plugins.Services.Layers.DataCache
{
    using Maps.Plugins.Interfaces;

    /// <summary>
    /// A plug-in's data object per layer, kept in the project's configuration.
    /// </summary>
    public interface ILayerDataCache<T>
        where T : class
    {
        /// <summary>
        /// The layer's data, or null when there is none.
        /// </summary>
        T GetParameters(ILayer layer);

        /// <summary>
        /// The layer's data, created (and stored) when there is none.
        /// </summary>
        T GetOrCreateParameters(ILayer layer);

        void SetParameters(ILayer layer, T parameters);

        void RemoveParameters(ILayer layer);
    }
}
