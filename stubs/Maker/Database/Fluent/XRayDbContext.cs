// Stand-in for the maker's NanoMineral database (context over one database file): not the real product.
using System;
using System.Collections.Generic;
using Fei.Applications.NanoMineral.BasicTypes.Models;
using Fei.Applications.NanoMineral.Database.Fluent3;

namespace Fei.Applications.NanoMineral.Database.Fluent
{
    /// <summary>The tables of a database file held in memory; SaveChanges writes them back to the file.</summary>
    public class XRayDbContext : IXRayDbContext
    {
        private readonly XRayDatabaseContent content;
        private readonly DbConnectMode mode;

        public XRayDbContext(string filePath, DbConnectMode mode)
        {
            this.mode = mode;
            content = XRayDatabaseContent.Load(filePath);
            DbConnection = new XRayDbConnection(filePath, mode);
        }

        public List<TileSet> TileSets => content.TileSets;

        public List<TileSetIdLookup> TileSetIdLookup => content.TileSetIdLookup;

        public List<StagePosition> StagePositions => content.StagePositions;

        public List<Fiducial> Fiducials => content.Fiducials;

        public List<MeasuredPoint> MeasuredPoints => content.MeasuredPoints;

        public List<BseCalibrationEntry> BseCalibrationMeasurementList => content.BseCalibrationMeasurementList;

        public List<BseCalibrationReference> BseCalibrationList => content.BseCalibrationList;

        public List<Recipe> Recipes => content.Recipes;

        public XRayDbConnection DbConnection { get; }

        public void SaveChanges()
        {
            if (mode != DbConnectMode.ReadWrite || !DbConnection.IsOpen)
            {
                throw new InvalidOperationException("The database was not opened for writing, or is closed: " + DbConnection.FilePath);
            }

            content.Save(DbConnection.FilePath);
        }

        public void UpdateTileSetId(Guid tileSetId, Guid newExternalId)
        {
            content.TileSetIdLookup.RemoveAll(l => l.TileSet_Id == tileSetId);
            content.TileSetIdLookup.Add(new TileSetIdLookup(newExternalId, tileSetId));
        }

        /// <summary>Runs at once on the database file, without the pending changes; a later SaveChanges keeps it.</summary>
        public int ExecuteSql(string sql)
        {
            content.ExecutedSql.Add(sql);
            var storedContent = XRayDatabaseContent.Load(DbConnection.FilePath);
            storedContent.ExecutedSql.Add(sql);
            storedContent.Save(DbConnection.FilePath);
            return 0;
        }

        public void Dispose()
        {
            DbConnection.Dispose();
        }
    }
}
