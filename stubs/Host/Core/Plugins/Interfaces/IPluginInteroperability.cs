// Stand-in for the host application's plug-in API: not the real product.
namespace Maps.Plugins.Interfaces
{

    /// <summary>
    /// How a plug-in relates to others: which must be initialised first, which it needs.
    /// </summary>
    public interface IPluginInteroperability
    {
    }
}
