// Stand-in for the host application's plug-in API: not the real product.
namespace Maps.Plugins.Interfaces.Services
{
    using System;

    /// <summary>
    /// Stitches tile layers and keeps where each tile landed.
    /// </summary>
    public interface IStitchingService
    {
        event EventHandler<StitchingCompletedEventArgs> StitchingCompleted;

        /// <summary>
        /// The result of the last stitching of the layer, or null.
        /// </summary>
        IStitchingResult GetStitchingResult(ITileLayer tileLayer);
    }
}
