// Stand-in for the host application's services (in memory, for an example host and tests): not the real product.
namespace Maps.Plugins.Services.Host
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using Fei.Types;
    using Maps.Plugins.Interfaces;

    /// <summary>
    /// A grid of tiles; MarkAcquired records which tiles have been acquired.
    /// </summary>
    public class TileLayer : VisibleLayer, ITileLayer
    {
        private readonly HashSet<Tuple<int, int>> acquired = new HashSet<Tuple<int, int>>();
        private int rows = 1;
        private int columns = 1;
        private LengthValue tileHfw = new LengthValue(100e-6);
        private int tilePixelWidth = 1024;
        private int tilePixelHeight = 1024;

        public TileLayer(string displayName, Guid pluginGuid = default(Guid))
            : base(displayName, pluginGuid)
        {
        }

        public event EventHandler AllTilesAreAcquiredChanged;

        public event PropertyChangedEventHandler AcquisitionParameterChanged;

        public int Rows { get => rows; set => SetParameter(ref rows, value, nameof(Rows)); }

        public int Columns { get => columns; set => SetParameter(ref columns, value, nameof(Columns)); }

        public LengthValue TileHfw { get => tileHfw; set => SetParameter(ref tileHfw, value, nameof(TileHfw)); }

        public int TilePixelWidth { get => tilePixelWidth; set => SetParameter(ref tilePixelWidth, value, nameof(TilePixelWidth)); }

        public int TilePixelHeight { get => tilePixelHeight; set => SetParameter(ref tilePixelHeight, value, nameof(TilePixelHeight)); }

        public int ReferenceChannelIndex { get; set; }

        public double? AdditiveOpacity { get; set; }

        public bool AutoHistogramEqualization { get; set; }

        public bool AllTilesAreAcquired => acquired.Count >= Rows * Columns;

        public bool HasAcquiredTiles => acquired.Count > 0;

        public PositionValue Origin { get; set; } = new PositionValue(0, 0, 0, 0, 0, 0);

        public void GetScanResolution(out int width, out int height)
        {
            width = TilePixelWidth;
            height = TilePixelHeight;
        }

        public void MarkAcquired(int row, int column)
        {
            var wasComplete = AllTilesAreAcquired;
            acquired.Add(Tuple.Create(row, column));
            if (wasComplete != AllTilesAreAcquired)
            {
                AllTilesAreAcquiredChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        private void SetParameter<T>(ref T field, T value, string name)
        {
            if (!Equals(field, value))
            {
                field = value;
                AcquisitionParameterChanged?.Invoke(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
