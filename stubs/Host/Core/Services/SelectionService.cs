// Stand-in for the host application's services (in memory, for an example host and tests): not the real product.
namespace Maps.Plugins.Services.Host
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Maps.Plugins.Interfaces;
    using Maps.Plugins.Interfaces.Services;

    /// <summary>
    /// The current layer, the selected layers and the selected tiles, with their events.
    /// </summary>
    public class SelectionService : ISelectionService, ISelectionServiceHandler
    {
        private readonly List<ILayer> selectedLayers = new List<ILayer>();
        private List<ITile> currentTiles = new List<ITile>();

        public event EventHandler CurrentLayerChanged;

        public event EventHandler CurrentTilesChanged;

        public event EventHandler SelectedLayersChanged;

        public ILayer CurrentLayer { get; private set; }

        public IList<ILayer> SelectedLayers => selectedLayers.ToList();

        public IList<ITile> CurrentTiles => currentTiles.ToList();

        public void SelectLayer(ILayer layer)
        {
            selectedLayers.Clear();
            if (layer != null)
            {
                selectedLayers.Add(layer);
            }

            SelectedLayersChanged?.Invoke(this, EventArgs.Empty);
            if (CurrentLayer != layer)
            {
                CurrentLayer = layer;
                SelectTiles();
                CurrentLayerChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Selects tiles (row, column) of the current layer.
        /// </summary>
        public void SelectTiles(params Tuple<int, int>[] tiles)
        {
            currentTiles = tiles.Select(t => (ITile)new TileIndex(t.Item1, t.Item2)).ToList();
            CurrentTilesChanged?.Invoke(this, EventArgs.Empty);
        }

        private class TileIndex : ITile
        {
            public TileIndex(int row, int column)
            {
                Row = row;
                Column = column;
            }

            public int Row { get; }

            public int Column { get; }
        }
    }
}
