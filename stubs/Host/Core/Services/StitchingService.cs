// Stand-in for the host application's services (in memory, for an example host and tests): not the real product.
namespace Maps.Plugins.Services.Host
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using Maps.Plugins.Interfaces;
    using Maps.Plugins.Interfaces.Services;

    /// <summary>
    /// Stitches a tile layer by placing its tiles edge to edge (no overlap) and keeps the result.
    /// </summary>
    public class StitchingService : IStitchingService
    {
        private readonly Dictionary<Guid, IStitchingResult> results = new Dictionary<Guid, IStitchingResult>();

        public event EventHandler<StitchingCompletedEventArgs> StitchingCompleted;

        public IStitchingResult GetStitchingResult(ITileLayer tileLayer)
        {
            return results.TryGetValue(tileLayer.Guid, out var result) ? result : null;
        }

        /// <summary>
        /// Stitches the layer into the output layer or the file, and raises StitchingCompleted.
        /// </summary>
        public IStitchingResult Stitch(ITileLayer tileLayer, IMultiChannelVisibleLayer outputImageLayer, string fileName)
        {
            var result = new GridResult(tileLayer.TilePixelWidth, tileLayer.TilePixelHeight);
            results[tileLayer.Guid] = result;
            StitchingCompleted?.Invoke(this, new StitchingCompletedEventArgs(tileLayer, outputImageLayer, fileName));
            return result;
        }

        private class GridResult : IStitchingResult
        {
            private readonly Size tileSize;

            public GridResult(int tileWidth, int tileHeight)
            {
                tileSize = new Size(tileWidth, tileHeight);
            }

            public IStitchedTileInfo GetStitchedTileInfo(int row, int column)
            {
                return new TileInfo(row, column, new PointF(column * tileSize.Width, row * tileSize.Height), tileSize);
            }
        }

        private class TileInfo : IStitchedTileInfo
        {
            public TileInfo(int row, int column, PointF position, Size size)
            {
                Row = row;
                Column = column;
                StitchedPosition = position;
                ImageSize = size;
            }

            public int Row { get; }

            public int Column { get; }

            public PointF StitchedPosition { get; }

            public Size ImageSize { get; }
        }
    }
}
