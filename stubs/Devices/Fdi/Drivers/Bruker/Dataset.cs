// Stand-in for the analytics device drivers (FDI): not the real product.
using System;
using System.IO;
using System.Linq;
using Fdi.Interface.ApplicationLogger;
using Fdi.Interface.Dataset;
using Fei.Applications.NanoMineral.BasicTypes.Models;
using Fei.Applications.NanoMineral.Database;
using Fei.Applications.NanoMineral.Database.MigratorService;
using ImageProcessing.SampleSegmentation;
using Maps.Stubs.Devices;

namespace Fdi.Bruker.FdiModel.DatasetModel
{
    /// <summary>
    /// An EDS dataset; the plug-in hands it the segmentation settings before each acquisition. For a tile set
    /// (ExternalDatasetId set) it records each acquired tile as a measured point in the measurement database
    /// of its workspace, adding the tile set's entry the first time.
    /// </summary>
    public class Dataset : StandInDataset
    {
        private readonly IXRayDbContextFactoryFactory databases =
            new XRayDbContextFactoryFactory(null, new MigratorService(new MigratedDatabaseCacheManager()));

        public Dataset(Guid id, string folder, StandInHealthCheck health, IApplicationLogger logger, string originator)
            : base(id, folder, true, health, logger, originator)
        {
        }

        public SampleSegmentationSettings SegmentationSettings { get; set; }

        protected override void OnTileAcquired(IAcquisitionParameters tile)
        {
            var tileSetId = Parameters.ExternalDatasetId.Value;
            if (tileSetId == Guid.Empty)
            {
                return;
            }

            var factory = databases.CreateFactoryForEmptyMeasurementDb(Path.GetDirectoryName(Folder), null);
            factory.MigrateToLatest();
            using (var db = factory.Connect(DbConnectMode.ReadWrite))
            {
                if (!db.TileSetIdLookup.Any(l => l.ExternalId == tileSetId))
                {
                    var tileSet = new TileSet { Id = Guid.NewGuid(), SemType = Parameters.SystemType.Value, BeamVoltageKeV = Parameters.BseHighVoltage.Value / 1000 };
                    db.TileSets.Add(tileSet);
                    db.TileSetIdLookup.Add(new TileSetIdLookup(tileSetId, tileSet.Id));
                }

                db.MeasuredPoints.Add(new MeasuredPoint(tile.X, tile.Y, ResolutionWidth / 2, ResolutionHeight / 2));
                db.SaveChanges();
            }
        }
    }
}
