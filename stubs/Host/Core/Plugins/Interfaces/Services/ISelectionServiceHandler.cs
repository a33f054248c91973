// Stand-in for the host application's plug-in API: not the real product.
namespace Maps.Plugins.Interfaces.Services
{
    using System;

    /// <summary>
    /// Reports changes of the set of selected layers.
    /// </summary>
    public interface ISelectionServiceHandler
    {
        event EventHandler SelectedLayersChanged;
    }
}
