/*
 * Exports the job's mineralogy tile layer into a local staging directory as one step of the export
 * job. RunStep sets the step description, logs the layer's display name, then hands the layer, the
 * staging directory, a progress callback and the cancellation token to the injected exporter. The
 * step reports itself complete only after that call returns.
 */
using Maps.Analytics.Plugin.Common;
using Maps.Plugins.Interfaces;
using Maps.Plugins.Services;
using System.Threading;

namespace Maps.Analytics.Plugin.Jobs
{
    /// <summary>
    /// Handles exporting the mineralogy data to the local staging area
    /// </summary>
    public class ExportToStagingAreaStep : MineralogyExportJobStep
    {
        private string stagingAreaExportDir;
        private readonly IMineralogyDataExporter mineralogyDataExporter;

        public ExportToStagingAreaStep( MineralogyExportJob currentMineralogyJob, CancellationToken cancellationToken, IMineralogyDataExporter mineralogyDataExporter, string stagingAreaExportDir) : base(currentMineralogyJob, cancellationToken)
        {
            this.mineralogyDataExporter = mineralogyDataExporter;
            this.stagingAreaExportDir = stagingAreaExportDir;
        }

        public override void RunStep()
        {
            // Tell job which step and what the state is.
            Description = "Exporting to staging area";

            Log.Info($"Exporting mineralogy tile set '{CurrentMineralogyJob.MineralogyTileLayer.DisplayName}' to staging area.");

            // The callback stores the exporter's value unscaled, unlike the copy and delete steps
            // that divide by 100. If the export throws, the final 1.0 is never set.
            mineralogyDataExporter.CopyMineralogyData( CurrentMineralogyJob.MineralogyTileLayer, 
                                                       stagingAreaExportDir, 
                                                       exportProgress => StepProgress = exportProgress, 
                                                       CancelToken );

            // Consider this step complete
            StepProgress = 1.0;
        }
    }
}
