using System.Collections.Generic;
using Maps.Analytics.Plugin.Common.PositionCalculator;
using Maps.Plugins.Interfaces;

namespace Maps.Analytics.Plugin.Services.NanominDatabaseService
{
    public interface INanominDatabaseService
    {
        /// <summary>
        /// Updates the TileLayer Table in a Nanomin Generated database with final tileLayer information after nanomin
        /// classification has completed and a stitched BSE image has been generated.
        /// </summary>
        void UpdateTileLayerEntryWithFinalResult(ITileLayer tileLayer, string stitchedBsePyramidPath, IEnumerable<CornerStagePosition> cornerPositions, IEnumerable<FiducialPosition> fiducialPositions);

        /// <summary>
        /// Updates the database stored in the directory with a new tile set.
        /// </summary>
        void UpdateTileLayerEntryWithNewTileSet(ITileLayer newTileLayer, string directoryContainingDb);

        /// <summary>
        /// Copies the layer name into the database.
        /// </summary>
        void SynchonizeTileLayerName(ITileLayer tileLayer);

        /// <summary>
        /// Shifts the saved tile data by the given offset in x and y.
        /// </summary>
        void UpdateSavedTileDataWithOffset(ITileLayer tileLayer, int tileOffsetX, int tileOffsetY);
    }
}
