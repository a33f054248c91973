// Stand-in for the host application's plug-in API: not the real product.
namespace Maps.Plugins.Interfaces
{
    using System;

    /// <summary>
    /// What the host shows about a plug-in.
    /// </summary>
    public interface IPluginDescriptor
    {
        string DisplayName { get; }

        Version Version { get; }

        bool Active { get; }
    }
}
