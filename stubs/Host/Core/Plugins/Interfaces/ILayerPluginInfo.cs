// Stand-in for the host application's plug-in API: not the real product.
namespace Maps.Plugins.Interfaces
{
    using System;

    /// <summary>
    /// What identifies a layer to the plug-in data the host stores for it.
    /// </summary>
    public interface ILayerPluginInfo
    {
        Guid Guid { get; }
    }
}
