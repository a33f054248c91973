/*
 * Writes a finished tile layer's results into the measurement database in its data directory and
 * keeps that database in step with later layer changes. For the final result it copies mining tags
 * from the layer data, queues corner and fiducial positions and the BSE calibration, derives
 * overlay sizes and stitch information from the stitched BSE pyramid, and records the pyramid's
 * path relative to the data directory. Renaming, tile offsets and a new tile set each open their
 * own database through the factory and save before disposing it. Renaming and offsets do nothing
 * when no database file exists.
 */
using System;
using System.Collections.Generic;
using Fei.Applications.NanoMineral.BasicTypes.Models;
using Maps.Analytics.Plugin.Common.PositionCalculator;
using Maps.Common.Utils;
using Maps.Plugins.Interfaces;
using Maps.Plugins.Interfaces.Services.AnalyticsService;
using Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.TileLayer.LayerData;
using Maps.Plugins.Services;
using Maps.Analytics.Plugin.Common;
using Maps.Analytics.Plugin.Services.AnalyticsLayerDataService;
using Maps.Analytics.Plugin.Services.BseCalibrationService;
using Maps.Analytics.Plugin.Services.ConfigurationService;
using Maps.Analytics.Plugin.Services.NanominAppService;
using Maps.Common.Pyramid;

namespace Maps.Analytics.Plugin.Services.NanominDatabaseService
{
    public class NanominDatabaseService : INanominDatabaseService
    {
        private readonly IStitchingCalculator stitchingCalculator;
        private readonly INanominLayerDataHelper nanominLayerDataHelper;
        private readonly IImagePyramidReader imagePyramidReader;
        private readonly INanominDatabaseFactory nanominDatabaseFactory;
        private readonly INanominBsePyramidInfo nanominBsePyramidInfo;
        private readonly IBseCalibrationService bseCalibrationService;
        private readonly IAnalyticsLayerDataService analyticsLayerDataService;
        private readonly IConfigurationService configurationService;
        private readonly IAnalyticsService analyticsService;

        public NanominDatabaseService(IStitchingCalculator stitchingCalculator, INanominLayerDataHelper nanominLayerDataHelper, INanominDatabaseFactory nanominDatabaseFactory, IImagePyramidReader imagePyramidReader, INanominBsePyramidInfo nanominBsePyramidInfo, IBseCalibrationService bseCalibrationService, IAnalyticsLayerDataService analyticsLayerDataService, IConfigurationService configurationService, IAnalyticsService analyticsService)
        {
            this.stitchingCalculator = stitchingCalculator;
            this.nanominLayerDataHelper = nanominLayerDataHelper;
            this.nanominDatabaseFactory = nanominDatabaseFactory;
            this.imagePyramidReader = imagePyramidReader;
            this.nanominBsePyramidInfo = nanominBsePyramidInfo;
            this.bseCalibrationService = bseCalibrationService;
            this.analyticsLayerDataService = analyticsLayerDataService;
            this.configurationService = configurationService;
            this.analyticsService = analyticsService;
        }

        /// <summary>
        /// Every write goes into one context and is committed by the single SaveChanges before the
        /// index is regenerated; an exception before it leaves the database unchanged.
        /// </summary>
        public void UpdateTileLayerEntryWithFinalResult(ITileLayer tileLayer, string stitchedBsePyramidPath, IEnumerable<CornerStagePosition> cornerPositions, IEnumerable<FiducialPosition> fiducialPositions)
        {
            // The data directory comes from the analytics plugin's project folder and the layer's
            // Guid. The same path locates the database and anchors the relative BSE path.
            var dataDir = nanominLayerDataHelper.GetDataPath(tileLayer);
            using (var db = nanominDatabaseFactory.Create(dataDir))
            {
                // Throws MissingDataException when the layer's Guid has no tile set row, before
                // any change is made.
                var tileLayerEntry = db.GetTileSetEntry(tileLayer.Guid);

                AppendMiningTags(tileLayerEntry, tileLayer);

                db.SaveStitchedLayerCornerPositions(cornerPositions, tileLayer);
                db.SaveFiducialPositions(fiducialPositions, tileLayer);

                // Throws when calibration is enabled but none matches the layer's imaging
                // settings, or when a standard's formula matches no single reference.
                SaveBseCalibrationData(db, tileLayer);
                CalculateAndAppendStitchingData(tileLayer, stitchedBsePyramidPath, tileLayerEntry);
                tileLayerEntry.Description = tileLayer.DisplayName;

                // The path goes to the layer data and to MapsBsePyramidInfo, outside the database
                // context, so the SaveChanges below does not cover it.
                SaveRelativePathToBseImageFile(tileLayer, dataDir, stitchedBsePyramidPath);

                SaveSkipEdgeParticleChoice(tileLayerEntry, tileLayer);

                // Regenerating the index runs SQL directly against the database rather than
                // through pending changes, so it happens after the entity changes are committed.
                db.SaveChanges();
                db.GenerateMeasuredPointIndex();
            }
        }

        public void UpdateTileLayerEntryWithNewTileSet(ITileLayer newTileLayer, string directoryContainingDb)
        {
            // Checked before the database is opened and migrated.
            if (newTileLayer == null)
            {
                throw new InvalidOperationException($"Cannot update tile layer entry with new tile set when no new tile set is provided");
            }

            using (var db = nanominDatabaseFactory.Create(directoryContainingDb))
            {
                // Throws when the database holds more than one tile set.
                db.UpdateTileSetId(newTileLayer.Guid);
                db.SaveChanges();
            }
        }

        public void SynchonizeTileLayerName(ITileLayer tileLayer)
        {
            var dataDir = nanominLayerDataHelper.GetDataPath(tileLayer);
            // A layer with no database file has nothing to rename, so this returns without opening
            // one.
            if (!nanominDatabaseFactory.DatabaseFileExists(dataDir))
            {
                return;
            }

            using (var db = nanominDatabaseFactory.Create(dataDir))
            {
                var tileLayerEntry = db.GetTileSetEntry(tileLayer.Guid);
                tileLayerEntry.Description = tileLayer.DisplayName;
                db.SaveChanges();
            }
        }

        public void UpdateSavedTileDataWithOffset(ITileLayer tileLayer, int tileOffsetX, int tileOffsetY)
        {
            var dataDir = nanominLayerDataHelper.GetDataPath(tileLayer);

            // Same guard as renaming: with no database file there are no measured points to shift.
            if (!nanominDatabaseFactory.DatabaseFileExists(dataDir))
            {
                return;
            }

            using (var db = nanominDatabaseFactory.Create(dataDir))
            {
                // This call already saves the shifted points and rebuilds the spatial index; the
                // SaveChanges after it commits anything still pending.
                db.UpdateAcquisitionResultsWithTileOffset(tileOffsetX, tileOffsetY);
                db.SaveChanges();
            }
        }

        private void SaveRelativePathToBseImageFile(ITileLayer tileLayer, string dataDir, string stitchedBsePath)
        {
            var layerData = analyticsLayerDataService.GetLayerData(tileLayer);

            // Example: stitched path C:\p\stitch\CH0 and data dir C:\p\data give ..\stitch\CH0.
            // GetRelativePath climbs from the data dir to C:\p, adding one ..\ per level, then
            // appends the rest of the target.
            var relativePath = nanominLayerDataHelper.GetRelativePath(stitchedBsePath, dataDir);
            layerData.RelativePathToBseChannelPyramid = relativePath;

            nanominBsePyramidInfo.SaveRelativePath(dataDir, relativePath);
        }

        private void SaveBseCalibrationData(INanominDatabase db, ITileLayer tileLayer)
        {
            // When the configuration turns calibration off, nothing is queued and no error is
            // raised.
            if (!configurationService.Configuration.BseCalibrationSupported)
            {
                Log.Info("Bse calibration not supported. Not saving BSE calibration.");
                return;
            }

            Log.Info($"Saving current Bse calibration for tile set {tileLayer.DisplayName}");
            // The plugin that owns the layer supplies its imaging settings, and the calibration
            // saved for those settings is looked up.
            var layerConsumer = analyticsService.GetAnalyticsConsumer(tileLayer.PluginGuid);
            var imagingSettings = layerConsumer.GetImagingSettingsForTileLayer(tileLayer);
            var calibration = bseCalibrationService.GetCalibrationForImageSettings(imagingSettings);

            // Null here means no calibration exists for the layer's settings. With calibration
            // enabled that is an error, so the final save fails.
            if (calibration == null)
            {
                throw new InvalidOperationException("BSE calibration was required during tile set setup, but was not found for final data save!");
            }

            db.SaveBseCalibration(calibration);
        }

        private void CalculateAndAppendStitchingData(ITileLayer tileLayer, string stitchedBsePyramidPath, TileSet tileLayerEntry)
        {
            ImagePyramid.PyramidParameters pyramidParameters = imagePyramidReader.ReadPyramid(stitchedBsePyramidPath);
            var imageSize = pyramidParameters.ImageSize;
            var tileSize = pyramidParameters.TileSize;

            // Physical size and pixel size are read in micrometers; only the pixel width is used,
            // for both overlay dimensions.
            double physicalWidth = pyramidParameters.PhysicalSize.Width.GetValue(Fei.Applications.Perseus.Base.Types.LinearUnit.Micrometers);
            double physicalHeight = pyramidParameters.PhysicalSize.Height.GetValue(Fei.Applications.Perseus.Base.Types.LinearUnit.Micrometers);
            double pixelSize = pyramidParameters.PixelSize.Width.GetValue(Fei.Applications.Perseus.Base.Types.LinearUnit.Micrometers);

            // Overlay size is one tile's extent: a 512 by 512 px tile at 0.25 um/px gives 128 by
            // 128 um.
            double overlayWidth = tileSize.Width * pixelSize; // px * (um/px)
            double overlayHeight = tileSize.Height * pixelSize; // px * (um/px)
            int overlayDeviceHorizontalResolution = tileSize.Width;

            // The tile set is rebuilt from its own stored values plus the new overlay and physical
            // sizes. Null nullable fields are passed as their type's default, so a null MnFWHMKeV
            // goes in as 0.
            var sysConfig = new SystemConfiguration(tileLayerEntry.SemType, tileLayerEntry.XRayDetectorModel, tileLayerEntry.BeamVoltageKeV);
            tileLayerEntry.Update(sysConfig, tileLayerEntry.BsePixelSpacingMicrons, tileLayerEntry.MnFWHMKeV.GetValueOrDefault(),
                                  tileLayerEntry.EdsPixelSpacingMicrons.GetValueOrDefault(), tileLayerEntry.BackgroundBseThreshold.GetValueOrDefault(),
                                  tileLayerEntry.BseDwellTimeMicroseconds.GetValueOrDefault(), tileLayerEntry.EdsDwellTimeMilliseconds.GetValueOrDefault(), overlayWidth,
                                  overlayHeight, overlayDeviceHorizontalResolution, physicalWidth,
                                  physicalHeight);

            // The top-left crop-loss offset is computed first and passed in when the stitching
            // positions are produced; the positions are stored with the pyramid's full image size.
            var stitchingOffset = stitchingCalculator.FindTopLeftCropLossOffset(tileLayer);
            var stitchingPositions = stitchingCalculator.GetStitchingPositionsWithOffset(tileLayer, stitchingOffset);
            tileLayerEntry.StitchInformation = new StitchInformation(imageSize, stitchingPositions);
        }

        private void AppendMiningTags(TileSet tileLayerEntry, ITileLayer tileLayer)
        {
            // Survey, sample, size fraction, replicate, project, weights and descriptions are
            // copied from the layer data, overwriting what the row held.
            var layerData = analyticsLayerDataService.GetLayerData(tileLayer);
            tileLayerEntry.Survey = layerData.SurveyName;
            tileLayerEntry.Sample = layerData.SampleName;
            tileLayerEntry.SizeFraction = layerData.SizeFraction;
            tileLayerEntry.SizeFractionWeight = layerData.SizeFractionWeightPercent;
            tileLayerEntry.Replicate = layerData.Replicate;
            tileLayerEntry.MineralogyProject = layerData.MineralogyProjectName;
            tileLayerEntry.SampleWeight = layerData.SampleWeight;
            tileLayerEntry.SurveyDescription = layerData.SurveyDescription;
            tileLayerEntry.SampleDescription = layerData.SampleDescription;
        }

        private void SaveSkipEdgeParticleChoice(TileSet tileLayerEntry, ITileLayer tileLayer)
        {
            var layerData = analyticsLayerDataService.GetLayerData(tileLayer);
            // Copied so the database records whether edge particles are skipped for this layer.
            tileLayerEntry.SkipEdgeParticles = layerData.SkipEdgeParticles;
        }
    }
}
