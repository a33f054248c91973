// Stand-in for the host application's plug-in API: not the real product.
namespace Maps.Plugins.Interfaces
{

    /// <summary>
    /// What the host shows about a plug-in.
    /// </summary>
    public interface IPluginDescriptor
    {
        string DisplayName { get; }
    }
}
