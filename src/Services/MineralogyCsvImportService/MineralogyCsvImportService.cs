/*
 * Turns a measurement-setup CSV into tile layers, one for each parsed row, each placed on a
 * non-reference sample area of the current holder and tagged with that row's analytics data.
 * CreateTileSetsFromCsv first asks the validation service whether the system is ready and whether
 * the file is valid. It then parses the file again and runs CreateTileSets, which checks for
 * cancellation before each row and reports cumulative progress as a fraction. Each layer goes into
 * a layer group named after its sample area; an existing group is reused when the first layer with
 * that display name is a group.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Maps.Analytics.Plugin.Common.CsvParser;
using Maps.Common.Extensions;
using Maps.Plugins.Interfaces;
using Maps.Plugins.Interfaces.Services;
using Maps.Plugins.Interfaces.Services.AnalyticsService;
using Maps.Plugins.Interfaces.Services.AnalyticsService.Profiles;
using Maps.Analytics.Plugin.Services.AnalyticsLayerDataService;


namespace Maps.Analytics.Plugin.Services.MineralogyCsvImportService
{
    public class MineralogyCsvImportService : IMineralogyCsvImportService
    {
        private readonly ILayersManagerService layersManagerService;
        private readonly IMeasurementSetupCsvParser measurementSetupCsvParser;
        private readonly IHolderService holderService;
        private readonly ITileSetTemplatesService tileSetTemplatesService;
        private readonly IAnalyticsLayerDataService analyticsLayerDataService;
        private readonly IMineralogyCsvImportValidation mineralogyCsvImportValidation;
        private readonly IMicroscopeManager microscopeManager;

        public MineralogyCsvImportService(
            ILayersManagerService layersManagerService, IMeasurementSetupCsvParser measurementSetupCsvParser, IHolderService holderService,
            ITileSetTemplatesService tileSetTemplatesService, IAnalyticsLayerDataService analyticsLayerDataService,
            IMineralogyCsvImportValidation mineralogyCsvImportValidation, IMicroscopeManager microscopeManager)
        {
            this.layersManagerService = layersManagerService;
            this.measurementSetupCsvParser = measurementSetupCsvParser;
            this.holderService = holderService;
            this.tileSetTemplatesService = tileSetTemplatesService;
            this.analyticsLayerDataService = analyticsLayerDataService;
            this.mineralogyCsvImportValidation = mineralogyCsvImportValidation;
            this.microscopeManager = microscopeManager;
        }

        public IMineralogyCsvImportResult CreateTileSetsFromCsv(string file, Action<double> progressUpdate = null, CancellationToken? cancelToken = null)
        {
            if (!mineralogyCsvImportValidation.IsSystemReadyForImport())
            {
                // A system that is not ready is reported as a cancellation, not as a failure.
                return new MineralogyCsvImportResult(succeeded: false, errorMessage: "cancelled", cancelled: true);
            }
            if (!mineralogyCsvImportValidation.ValidateCsvFile(file, out string validationErrorMessage))
            {
                return new MineralogyCsvImportResult(succeeded: false, errorMessage: validationErrorMessage);
            }

            // The file is parsed again here; ValidateCsvFile kept its own parsed list.
            List<MeasurementSetupCsv> setupInfo = measurementSetupCsvParser.Open(file);

            // Only cancellation becomes a result here; other exceptions reach the caller. Layers
            // created before a cancel are not removed in this method.
            try
            {
                CreateTileSets(setupInfo, progressUpdate, cancelToken);
            }
            catch (OperationCanceledException)
            {
                return new MineralogyCsvImportResult(false, errorMessage: "Cancelled during tile set creation", cancelled: true);
            }

            return new MineralogyCsvImportResult(true);
        }

        private void CreateTileSets(List<MeasurementSetupCsv> setupInfo, Action<double> progressUpdate, CancellationToken? cancelToken)
        {
            double progressPercentage = 0.0;
            int sampleCount = setupInfo.Count;
            // Each row adds 1/sampleCount; with 4 rows, progress reads 0.25, 0.5, 0.75 and 1.0, up
            // to floating-point rounding. ValidateCsvFile rejects a file with no entries before
            // this method runs.
            double sampleCountFraction = 1.0 / sampleCount;

            // Reference points are excluded, matching the range check in validation, so
            // HolePosition 1 to N indexes this list directly.
            List<ISampleAreaDefinition> sampleAreas = holderService.CurrentHolder.SampleAreaDefinitons.Where(s => !s.IsReferencePoint).ToList();

            foreach (MeasurementSetupCsv info in setupInfo)
            {
                // Checked only between rows, so a row already being created always finishes; the
                // exception is caught in CreateTileSetsFromCsv.
                if (cancelToken != null)
                {
                    cancelToken.Value.ThrowIfCancellationRequested();
                }
                CreateTileSet(info, sampleAreas);
                progressPercentage += sampleCountFraction;
                progressUpdate?.Invoke(progressPercentage);
            }
        }

        private void CreateTileSet(MeasurementSetupCsv info, List<ISampleAreaDefinition> sampleAreas)
        {
            // HolePosition is 1-based; for example, position 3 selects sampleAreas[2]. Validation
            // limits it to 1 through the length of this list.
            int index = info.HolePosition - 1;
            ISampleAreaDefinition sampleArea = sampleAreas[index];
            // The stage region is computed for the stage's current R value, so it depends on where
            // the stage is at the moment of import.
            Fei.Applications.Perseus.Base.Types.FovRectangle stageRegion = holderService.CalculateSampleAreaStageRegion(sampleArea, microscopeManager.CurrentStagePosition.R.Value);
            ILayerGroup sampleAreaLayerGroup = GetOrCreateSampleAreaLayerGroup(sampleArea.Name);

            ITileSetTemplate tileSetTemplate = null;
            // An empty Template leaves the layer without a template. A non-empty one must match a
            // display name exactly, since First throws when nothing matches; validation checks
            // this beforehand.
            if (!string.IsNullOrEmpty(info.Template))
            {
                tileSetTemplate = tileSetTemplatesService.Templates.First(t => t.DisplayName == info.Template);
            }
            // The position takes the region's X and Y in meters, no third coordinate, and the
            // region angle in radians; width and height are copied through meters as well.
            var parameters = new TileLayerCreationParameters(
                new Fei.Applications.Perseus.Base.Types.Position(stageRegion.X.Meters, stageRegion.Y.Meters, null, stageRegion.Angle.Radians),
                false)
            {
                Name = info.SampleCode,
                AreaRotation = stageRegion.RotationAngle.ToBaseType(),
                Shape = MaskShape.Rectangle,
                Width = Fei.Applications.Perseus.Base.Types.Length.FromMeters(stageRegion.Width.Meters),
                Height = Fei.Applications.Perseus.Base.Types.Length.FromMeters(stageRegion.Height.Meters),
                CoverBounds = false,
                TargetGroup = sampleAreaLayerGroup,
                TileSetTemplate = tileSetTemplate
            };

            ITileLayer tileSet = layersManagerService.CreateNewTileLayer(parameters);

            // Tagging needs the layer to exist first, because the analytics data is created for
            // that layer.
            SetTagsInTileSetFromCsvData(info, tileSet);
        }

        private void SetTagsInTileSetFromCsvData(MeasurementSetupCsv info, ITileLayer tileSet)
        {
            // Each new layer is marked as enabled for acquisition, and the CSV's
            // SizeFractionWeight is stored as SizeFractionWeightPercent.
            var analyticsData = analyticsLayerDataService.CreateLayerData(tileSet);
            analyticsData.IsAcquisitionEnabled = true;
            analyticsData.MineralogyProjectName = info.MineralogyProjectName;
            analyticsData.Replicate = info.Replicate;
            analyticsData.SampleName = info.SampleName;
            analyticsData.SampleWeight = info.SampleWeight;
            analyticsData.SizeFraction = info.SizeFraction;
            analyticsData.SizeFractionWeightPercent = info.SizeFractionWeight;
            analyticsData.SurveyName = info.SurveyName;
            analyticsData.SurveyDescription = info.SurveyDescription;
            analyticsData.SampleDescription = info.SampleDescription;
        }

        private ILayerGroup GetOrCreateSampleAreaLayerGroup(string sampleAreaName)
        {
            // Matches on display name across all layers; when the first match is not a group, the
            // cast gives null and a new group is created.
            var existing = layersManagerService.GetAllLayers().FirstOrDefault(layer => layer.DisplayName == sampleAreaName) as ILayerGroup;

            if (existing == null)
            {
                existing = layersManagerService.CreateLayerGroup(sampleAreaName, null);
            }
            return existing;
        }
    }
}
