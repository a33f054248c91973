// Stand-in for the host application's plug-in API: not the real product.
namespace Maps.Plugins.Interfaces
{
    using System;
    using System.ComponentModel;
    using Fei.Types;

    /// <summary>
    /// A grid of tiles acquired one by one.
    /// </summary>
    public interface ITileLayer : IMultiChannelVisibleLayer
    {
        event EventHandler AllTilesAreAcquiredChanged;

        /// <summary>
        /// Raised when an acquisition parameter of the layer changes (name of the parameter).
        /// </summary>
        event PropertyChangedEventHandler AcquisitionParameterChanged;

        int Rows { get; set; }

        int Columns { get; set; }

        /// <summary>
        /// Horizontal field width of one tile.
        /// </summary>
        LengthValue TileHfw { get; set; }

        int TilePixelWidth { get; set; }

        int TilePixelHeight { get; set; }

        int ReferenceChannelIndex { get; set; }

        /// <summary>
        /// Opacity of additive blending, or null when not blended.
        /// </summary>
        double? AdditiveOpacity { get; set; }

        bool AutoHistogramEqualization { get; set; }

        bool AllTilesAreAcquired { get; }

        bool HasAcquiredTiles { get; }

        /// <summary>
        /// Stage position of the first tile.
        /// </summary>
        PositionValue Origin { get; }

        /// <summary>
        /// The scan resolution of one tile, in pixels.
        /// </summary>
        void GetScanResolution(out int width, out int height);
    }
}
