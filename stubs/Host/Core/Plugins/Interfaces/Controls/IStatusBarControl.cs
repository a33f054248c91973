// Stand-in for the host application's plug-in API: not the real product.
namespace Maps.Plugins.Interfaces.Controls
{
    /// <summary>
    /// An item of the host's status bar.
    /// </summary>
    public interface IStatusBarControl : IPluginControl
    {
    }
}
