// Stand-in for the host application's plug-in API: not the real product.
namespace Maps.Plugins.Interfaces.Controls
{
    /// <summary>
    /// A section of the visible layer's visualization editor.
    /// </summary>
    public interface IVisibleLayerVisualizationEditControl : IPluginControl
    {
        string Header { get; }
    }
}
