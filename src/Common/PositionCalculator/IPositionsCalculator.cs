/*
 * Derives fiducial positions and the stitched layer's corner stage positions from an image layer,
 * both without rotation.
 */
using System.Collections.Generic;
using Maps.Plugins.Interfaces;

namespace Maps.Analytics.Plugin.Common.PositionCalculator
{
    public interface IPositionsCalculator
    {
        IEnumerable<FiducialPosition> GetFiducialPositionsNoRotation(IImageLayer layer);
        IEnumerable<CornerStagePosition> GetStitchedLayerCornerStagePositionsNoRotation(IImageLayer layer);
    }
}
