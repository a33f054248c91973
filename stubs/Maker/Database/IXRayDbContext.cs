// Stand-in for the maker's NanoMineral database (context of a measurement or reference database): not the real product.
using System;
using System.Collections.Generic;
using Fei.Applications.NanoMineral.BasicTypes.Models;

namespace Fei.Applications.NanoMineral.Database
{
    /// <summary>The tables of one database file; SaveChanges writes them back to it.</summary>
    public interface IXRayDbContext : IDisposable
    {
        List<TileSet> TileSets { get; }

        List<TileSetIdLookup> TileSetIdLookup { get; }

        List<StagePosition> StagePositions { get; }

        List<Fiducial> Fiducials { get; }

        List<MeasuredPoint> MeasuredPoints { get; }

        List<BseCalibrationEntry> BseCalibrationMeasurementList { get; }

        List<BseCalibrationReference> BseCalibrationList { get; }

        List<Recipe> Recipes { get; }

        XRayDbConnection DbConnection { get; }

        void SaveChanges();

        /// <summary>Points the outside id <paramref name="newExternalId"/> at the tile set <paramref name="tileSetId"/>.</summary>
        void UpdateTileSetId(Guid tileSetId, Guid newExternalId);

        int ExecuteSql(string sql);
    }
}
