/*
 * First export step. It reads the corner and fiducial stage positions of the job's stitched layer
 * without rotation and finds the BSE pyramid path for the tile layer and stitch target file. It
 * then writes all of this to the database service as the tile layer's final result. Progress moves
 * from 0.1 to 0.3 to 1.0 as each part finishes.
 */
using Maps.Analytics.Plugin.Common.PositionCalculator;
using Maps.Analytics.Plugin.Services.NanominAppService;
using Maps.Analytics.Plugin.Services.NanominDatabaseService;
using Maps.Common.Utils;
using Maps.Plugins.Data.Layers.StitchedLayer;
using Maps.Plugins.Interfaces;
using Maps.Plugins.Services;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Maps.Analytics.Plugin.Jobs
{
    public class SaveStitchedImageDataStep : MineralogyExportJobStep
    {
        private readonly IPositionsCalculator positionsCalculator;
        private readonly INanominDatabaseService nanominDatabaseService;
        private readonly IBseStitchedPyramidFinder bseStitchedPyramidFinder;

        public SaveStitchedImageDataStep(
            MineralogyExportJob currentMineralogyJob, 
            CancellationToken cancellationToken, 
            IPositionsCalculator positionsCalculator,
            INanominDatabaseService nanominDatabaseService,
            IBseStitchedPyramidFinder bseStitchedPyramidFinder)
            : base(currentMineralogyJob, cancellationToken)
        {
            this.positionsCalculator = positionsCalculator;
            this.nanominDatabaseService = nanominDatabaseService;
            this.bseStitchedPyramidFinder = bseStitchedPyramidFinder;
        }

        public override void RunStep()
        {
            // Set before any work, so listeners see this step's label as soon as it starts.
            Description = "Saving final stitch data";

            // Corner positions are collected into an array here; fiducial positions are passed on
            // as the calculator returns them.
            var cornerPositions = GetStitchedLayerCornerPositions();
            StepProgress = 0.1;

            var fiducialPositions = GetFiducialStagePositions();
            StepProgress = 0.3;

            SaveStitchedInfo(
                CurrentMineralogyJob.MineralogyTileLayer,
                CurrentMineralogyJob.StitchJobTargetFileName,
                cornerPositions,
                fiducialPositions);

            StepProgress = 1.0;
            // The only stop check in this step comes after the database update, so a stop
            // requested during the step takes effect once the save has finished.
            CheckForStopRequest();
        }

        private IEnumerable<FiducialPosition> GetFiducialStagePositions()
        {
            Log.Info($"Getting fiducial stage positions mineralogy tile set '{CurrentMineralogyJob.MineralogyTileLayer.DisplayName}'.");
            // Positions come from the stitched layer, while logging and saving use the tile layer.
            return positionsCalculator.GetFiducialPositionsNoRotation(CurrentMineralogyJob.MineralogyStitchedLayer);
        }
       
        private IEnumerable<CornerStagePosition> GetStitchedLayerCornerPositions()
        {
            Log.Info($"Getting final stitched info for mineralogy tile set '{CurrentMineralogyJob.MineralogyTileLayer.DisplayName}'.");
          
            return positionsCalculator.GetStitchedLayerCornerStagePositionsNoRotation(CurrentMineralogyJob.MineralogyStitchedLayer).ToArray();
        }
     
        private void SaveStitchedInfo(
            ITileLayer tileLayer, 
            string stitchJobTargetFileName, 
            IEnumerable<CornerStagePosition> cornerPositions, 
            IEnumerable<FiducialPosition> fiducialPositions)
        {
            Log.Info($"Saving final stitched info for mineralogy tile set '{tileLayer.DisplayName}'.");

            // The pyramid path is resolved from the tile layer and stitch target file name just
            // before the database write.
            var bsePyramidPath = bseStitchedPyramidFinder.FindBsePyramidPath(tileLayer, stitchJobTargetFileName);

            nanominDatabaseService.UpdateTileLayerEntryWithFinalResult(tileLayer, bsePyramidPath, cornerPositions, fiducialPositions);
        }
    }
}
