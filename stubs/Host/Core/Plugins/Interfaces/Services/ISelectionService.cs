// Stand-in for the host application's plug-in API: not the real product.
namespace Maps.Plugins.Interfaces.Services
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// What the user has selected: the current layer, the selected layers and tiles.
    /// </summary>
    public interface ISelectionService
    {
        event EventHandler CurrentLayerChanged;

        event EventHandler CurrentTilesChanged;

        ILayer CurrentLayer { get; }

        IList<ILayer> SelectedLayers { get; }

        IList<ITile> CurrentTiles { get; }

        /// <summary>
        /// Makes the layer the current (and only selected) layer.
        /// </summary>
        void SelectLayer(ILayer layer);
    }
}
