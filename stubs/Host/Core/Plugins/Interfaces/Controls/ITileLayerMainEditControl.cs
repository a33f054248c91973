// Stand-in for the host application's plug-in API: not the real product.
namespace Maps.Plugins.Interfaces.Controls
{
    /// <summary>
    /// A tab of the tile layer editor.
    /// </summary>
    public interface ITileLayerMainEditControl : IPluginControl
    {
        string Header { get; }
    }
}
