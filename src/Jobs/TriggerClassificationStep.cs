/*
 * Starts automatic classification of the exported project in its final directory when the tile
 * layer's analytics dataset names a processing recipe. RunStep reads the recipe and, if it is
 * non-empty, passes the directory, the recipe and the layer's display name to the app service.
 * Otherwise it only logs. In both cases the step is marked complete.
 */
using Maps.Analytics.Plugin.Services.NanominAppService;
using Maps.Plugins.Services;
using Maps.Plugins.Services.AnalyticsService;
using System.Threading;

namespace Maps.Analytics.Plugin.Jobs
{
    /// <summary>
    /// Fires off the automatic classification on the mineralogy project that has been copied to the network drive
    /// </summary>
    public class TriggerClassificationStep : MineralogyExportJobStep
    {
        private string finalExportDir;
        private INanominAppService nanominAppService;

        public TriggerClassificationStep( MineralogyExportJob currentMineralogyJob, CancellationToken cancellationToken, INanominAppService nanominAppService, string finalExportDir ) :  base(currentMineralogyJob, cancellationToken)
        {
            this.nanominAppService = nanominAppService;
            this.finalExportDir = finalExportDir;
        }

        public override void RunStep()
        {
            // The job must have a tile layer whose analytics dataset is not null; otherwise this
            // line throws before any progress is reported.
            var recipe = CurrentMineralogyJob.MineralogyTileLayer.GetAnalyticsDataset().NanominProcessingRecipe;
            // A null recipe and an empty recipe both skip classification.
            if ( false == string.IsNullOrEmpty( recipe ) )
            {
                Description = "Triggering classification";
                nanominAppService.TriggerClassification( finalExportDir, recipe, CurrentMineralogyJob.MineralogyTileLayer.DisplayName );
            }
            else
            {
                Log.Info( "No recipe selected so no automatic classification will occur." );
            }

            // Consider this step complete
            StepProgress = 1.0;
        }
    }
}
