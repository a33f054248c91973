// Stand-in for the host application's plug-in API: not the real product.
namespace Maps.Plugins.Interfaces.Services
{
    using System;

    /// <summary>
    /// A tile layer was stitched, into an image layer or into a file.
    /// </summary>
    public class StitchingCompletedEventArgs : EventArgs
    {
        public StitchingCompletedEventArgs(ITileLayer sourceTileLayer, IMultiChannelVisibleLayer outputImageLayer, string fileName)
        {
            SourceTileLayer = sourceTileLayer;
            OutputImageLayer = outputImageLayer;
            FileName = fileName;
        }

        public ITileLayer SourceTileLayer { get; }

        /// <summary>
        /// The layer stitched into, or null when stitched into a file.
        /// </summary>
        public IMultiChannelVisibleLayer OutputImageLayer { get; }

        public string FileName { get; }
    }
}
