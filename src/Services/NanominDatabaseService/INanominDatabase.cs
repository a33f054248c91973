/*
 * Disposable handle on one database. It fetches tile set entries by Guid or takes the first, adds
 * entries and changes the tile set Guid. It also builds the measured point index, and stores a BSE
 * calibration, stitched corner and fiducial positions, and tile offsets. SaveChanges is a separate
 * call from these methods.
 */
using System;
using System.Collections.Generic;
using Fei.Applications.NanoMineral.BasicTypes.Models;
using Maps.Analytics.Plugin.Common;
using Maps.Analytics.Plugin.Common.PositionCalculator;
using Maps.Plugins.Interfaces;

namespace Maps.Analytics.Plugin.Services.NanominDatabaseService
{
    public interface INanominDatabase : IDisposable
    {
        TileSet GetTileSetEntry(Guid tileSetId);

        TileSet GetFirstTileSetEntry();

        void AddTileSetEntry(TileSet newTileSetEntry);

        void SaveChanges();

        void UpdateTileSetId(Guid newTileSetGuid);

        void GenerateMeasuredPointIndex();

        void SaveBseCalibration(BseCalibration calibration);

        void SaveStitchedLayerCornerPositions(IEnumerable<CornerStagePosition> positions, ITileLayer tileLayer);

        void SaveFiducialPositions(IEnumerable<FiducialPosition> fiducials, ITileLayer tileLayer);

        void UpdateAcquisitionResultsWithTileOffset(int tileOffsetX, int tileOffsetY);
    }
}
