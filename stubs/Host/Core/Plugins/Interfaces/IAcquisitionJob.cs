// Stand-in for the host application's plug-in API: not the real product.
namespace Maps.Plugins.Interfaces
{
    using System;

    /// <summary>
    /// A job that acquires tile layers.
    /// </summary>
    public interface IAcquisitionJob : IJob
    {
        /// <summary>
        /// True when the job acquires the layer with this id.
        /// </summary>
        bool Contains(Guid layerGuid);
    }
}
