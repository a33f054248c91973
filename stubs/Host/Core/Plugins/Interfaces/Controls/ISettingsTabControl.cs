// Stand-in for the host application's plug-in API: not the real product.
namespace Maps.Plugins.Interfaces.Controls
{

    /// <summary>
    /// A tab of the host's settings dialog.
    /// </summary>
    public interface ISettingsTabControl : IPluginControl
    {
        string Header { get; }
    }
}
