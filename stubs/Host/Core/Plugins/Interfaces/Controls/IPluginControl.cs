// Stand-in for the host application's plug-in API: not the real product.
namespace Maps.Plugins.Interfaces.Controls
{

    /// <summary>
    /// A control a plug-in adds to the host's UI. Only views touch Control; view models and
    /// services use none of these types.
    /// </summary>
    public interface IPluginControl
    {
    }
}
