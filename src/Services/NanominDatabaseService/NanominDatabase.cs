/*
 * Wraps one context onto an xray measurement database and turns plugin data into its rows. Tile
 * set lookups go from an external Guid through the lookup table to the tile set row. The Add
 * methods only queue entities, which reach the database when SaveChanges is called. Measured-point
 * tile shifts and the raw-SQL rebuild of the measured point spatial lookup are also done here.
 * Disposing closes and disposes the connection and context and releases the factory's database
 * locks, after which the context field is null and the instance cannot be used.
 */
using System;
using System.Linq;
using Fei.Applications.NanoMineral.BasicTypes.Models;
using Fei.Applications.NanoMineral.Database;
using Maps.Analytics.Plugin.Common;
using Maps.Analytics.Plugin.Common.PositionCalculator;
using Maps.Plugins.Interfaces;
using NanoMineralModel;

namespace Maps.Analytics.Plugin.Services.NanominDatabaseService
{
    public class NanominDatabase : INanominDatabase, IDisposable
    {
        /// <summary>
        /// Set once the context has been torn down, so a second Dispose does nothing.
        /// </summary>
        private bool disposed;

        private IXRayDbContext db;

        public NanominDatabase(IXRayDbContext db)
        {
            this.db = db;
        }

        public TileSet GetTileSetEntry(Guid tileSetId)
        {
            // The lookup takes two steps: the Guid is an external id in the lookup table, whose
            // TileSet_Id then selects the row. A miss at either step throws MissingDataException
            // with the same message.
            var tileSetLookup = db.TileSetIdLookup.FirstOrDefault(x => x.ExternalId == tileSetId);

            if (tileSetLookup == null)
            {
                throw new MissingDataException($"Missing tile set database entry for tile set id {tileSetId}.");
            }

            var tileSet = db.TileSets.FirstOrDefault(ts => ts.Id == tileSetLookup.TileSet_Id);

            if (tileSet == null)
            {
                throw new MissingDataException($"Missing tile set database entry for tile set id {tileSetId}.");
            }

            return tileSet;
        }

        public TileSet GetFirstTileSetEntry()
        {
            // Returns null when the table has no rows.
            return db.TileSets.FirstOrDefault();
        }

        public void AddTileSetEntry(TileSet newTileSetEntry)
        {
            // Queued only; nothing is written until SaveChanges.
            db.TileSets.Add(newTileSetEntry);
        }

        public void SaveChanges()
        {
            db.SaveChanges();
        }

        public void UpdateTileSetId(Guid newTileSetGuid)
        {
            // Two or more tile sets throw, since there is no way to pick which one to rename; zero
            // or one row passes this check.
            if (db.TileSets.Count() > 1)
            {
                throw new InvalidOperationException(
                    "Expected there to only be one tile set within the xray database. Cannot update tile set id as we dont know which one to update.");
            }
            var tileSet = GetFirstTileSetEntry();
            db.UpdateTileSetId(tileSet.Id, newTileSetGuid);
        }

        public void GenerateMeasuredPointIndex()
        {
            // The old spatial lookup rows are deleted before the index is regenerated, so the
            // rebuild starts from an empty table.
            db.ExecuteSql(RawSql.DeleteAllMeasuredPointSpatialLookup);
            db.ExecuteSql(RawSql.GenerateMeasuredPointIndex());
        }

        public void SaveBseCalibration(BseCalibration calibration)
        {
            foreach (var standard in calibration.Standards)
            {
                // Standards with ChosenIndex -1 are skipped. Each other standard becomes a
                // calibration row that pairs its measured BSE with the 8-bit value of the
                // reference matched by chemical formula, dated by the calibration's save date.
                if (standard.ChosenIndex != -1)
                {
                    var reference = GetCalibratedReferenceForStandard(standard);
                    var calibrationEntry = BseCalibrationEntry.Create(standard.MeasuredBse, reference.Value.As8Bit, reference, calibration.SaveDate);
                    db.BseCalibrationMeasurementList.Add(calibrationEntry);
                }
            }
        }

        public void SaveStitchedLayerCornerPositions(System.Collections.Generic.IEnumerable<CornerStagePosition> positions, ITileLayer tileLayer)
        {
            foreach (var position in positions)
            {
                var cornerPosition = StagePosition.Create(
                    tileLayer.Guid, position.CornerPosition,
                    position.Position.X.Value.Meters,
                    position.Position.Y.Value.Meters,
                    double.NaN,
                    double.NaN,
                    double.NaN);

                db.StagePositions.Add(cornerPosition);
            }
        }

        public void SaveFiducialPositions(System.Collections.Generic.IEnumerable<FiducialPosition> fiducials, ITileLayer tileLayer)
        {
            foreach (var fiducial in fiducials)
            {
                var fiduciaPoint = Fiducial.Create(tileLayer.Guid,
                    fiducial.Name,
                    fiducial.Position.X.Value.Meters,
                    fiducial.Position.Y.Value.Meters,
                    double.NaN,
                    double.NaN,
                    double.NaN);

                db.Fiducials.Add(fiduciaPoint);
            }
        }

        private BseCalibrationReference GetCalibratedReferenceForStandard(BseCalibrationStandard standard)
        {
            var references = db.BseCalibrationList.ToList();
            // Single throws when no reference, or more than one, has the standard's chemical
            // formula, so SaveBseCalibration stops partway with the earlier entries only queued.
            return references.Single(r => r.ChemicalFormula == standard.ChemicalFormula);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (!disposed)
                {
                    db.DbConnection.Close();
                    db.DbConnection.Dispose();
                    db.Dispose();
                    XRayDbContextFactory.ReleaseXrayDatabaseLocks();
                    db = null;
                    disposed = true;
                }
            }
        }

        public void UpdateAcquisitionResultsWithTileOffset(int tileOffsetX, int tileOffsetY)
        {
            foreach (var point in db.MeasuredPoints)
            {
                point.ShiftTile(tileOffsetX, tileOffsetY);
            }
            // Shifted tile coordinates make the spatial index stale; the index SQL reads the
            // database itself, so the shifts are saved before it is rebuilt.
            db.SaveChanges();
            GenerateMeasuredPointIndex();
        }
    }
}
