using System.Collections.Generic;
using System.Drawing;
using Fei.Applications.NanoMineral.BasicTypes.Models;
using Maps.Plugins.Interfaces;

namespace Maps.Analytics.Plugin.Services.NanominAppService
{
    public interface IStitchingCalculator
    {
        /// <summary>
        /// Calculates a positioning for each tile in a stitched layer to be used in Classification
        /// </summary>
        List<Tile> GetStitchingPositionsWithOffset(ITileLayer tileLayer, PointF offset);

        /// <summary>
        /// The offset from crop loss is usually given to GetStitchingPositionsWithOffset.
        /// </summary>
        PointF FindTopLeftCropLossOffset(ITileLayer tileLayer);
    }
}
