/*
 * Runs one export as a fixed sequence of five steps that share the job and cancellation token. The
 * steps save stitched image data, export to the staging directory, copy from staging to the final
 * directory, clean up staging, and then trigger classification on the final directory. Start runs
 * them in order on the calling thread, passes on each step's description and folds each step's
 * fractional progress into one overall value. It logs the time of each step and the total. An
 * exception from any step ends the run and skips the steps that remain.
 */
using Maps.Analytics.Plugin.Common;
using Maps.Analytics.Plugin.Common.PositionCalculator;
using Maps.Analytics.Plugin.Services.MineralogyTileSetExportService;
using Maps.Analytics.Plugin.Services.NanominAppService;
using Maps.Analytics.Plugin.Services.NanominDatabaseService;
using Maps.Common.Utils;
using Maps.Plugins.Interfaces;
using Maps.Plugins.Services;
using System;
using System.Collections.Generic;
using System.Threading;

namespace Maps.Analytics.Plugin.Jobs
{
    public class MineralogyExportProcess : IMineralogyExportProcess
    {
        public event EventHandler<double> ProgressChanged;
        public event EventHandler<string> DescriptionChanged;

        protected readonly string performanceTimeLongFormat = @"hh\:mm\:ss\.ff";

        private List<MineralogyExportJobStep> steps;

        public MineralogyExportProcess(IPositionsCalculator positionsCalculator, 
            INanominDatabaseService nanominDatabaseService, 
            IBseStitchedPyramidFinder bseStitchedPyramidFinder, 
            IMineralogyDataExporter mineralogyDataExporter, 
            IDirectoryActionFactory directoryActionFactory, 
            INanominAppService nanominAppService,
            MineralogyExportJob currentMineralogyJob, 
            CancellationToken cancelToken, 
            string localExportedDir, 
            string finalExportDir)
        {
            // List order is the run order, and it also fixes each step's index in the progress
            // formula.
            steps = new List<MineralogyExportJobStep>()
            {
                new SaveStitchedImageDataStep(
                    currentMineralogyJob,
                    cancelToken, 
                    positionsCalculator, 
                    nanominDatabaseService, 
                    bseStitchedPyramidFinder),

                new ExportToStagingAreaStep(
                    currentMineralogyJob, 
                    cancelToken, 
                    mineralogyDataExporter, 
                    localExportedDir),

                new CopyDataFromStagingAreaToFinalAreaStep(
                    currentMineralogyJob, 
                    cancelToken, 
                    directoryActionFactory,
                    localExportedDir,
                    finalExportDir),

                new CleanUpStagingAreaStep(
                    currentMineralogyJob, 
                    cancelToken, 
                    directoryActionFactory,
                    localExportedDir),

                new TriggerClassificationStep(
                    currentMineralogyJob,
                    cancelToken, 
                    nanominAppService,
                    finalExportDir)
            };
        }

        public void Start()
        {
            var performanceTimer = DateTime.Now;

            foreach (var step in steps)
            {
                var performanceTimerStep = DateTime.Now;

                // Attach events
                try
                {
                    // Handlers are attached for each step and detached in finally, so a step that
                    // throws leaves no subscription behind and only the running step's events
                    // reach this process.
                    step.StepProgressChanged += Step_StepProgressChanged;
                    step.DescriptionChanged += Step_DescriptionChanged;
                    step.RunStep();
                }
                finally
                {
                    step.StepProgressChanged -= Step_StepProgressChanged;
                    step.DescriptionChanged -= Step_DescriptionChanged;
                }

                // Logged under the step's class name; skipped when the step throws.
                LogPerformance(step.GetType().Name, performanceTimerStep);
            }

            LogPerformance("Total Export Time", performanceTimer);
        }

        /// <summary>
        /// Elapsed time is the difference between DateTime.Now readings, formatted as hours,
        /// minutes, seconds and hundredths.
        /// </summary>
        private void LogPerformance(string node, DateTime startTime)
        {
            Log.Info($"[Mineralogy Export Performance][{node}] Execute time: " + (DateTime.Now - startTime).ToString(performanceTimeLongFormat));
        }

        /// <summary>
        /// Drops the subscribers of this run's events.
        /// </summary>
        public void Dispose()
        {
            ProgressChanged = null;
            DescriptionChanged = null;
        }

        private void Step_DescriptionChanged(object sender, string newDescription)
        {
            DescriptionChanged?.Invoke(this, newDescription);
        }

        private void Step_StepProgressChanged(object sender, double stepProgress)
        {
            var step = sender as MineralogyExportJobStep;
            // The step's position in the list gives the offset for completed steps. For example,
            // the third of five steps at 0.5 reports (2 + 0.5) / 5 = 0.5 overall, and a step
            // reaching 1.0 equals the next step starting at 0.
            var stepIndex = steps.IndexOf(step);

            OnProgressChanged((stepIndex + stepProgress) / steps.Count);
        }

        private void OnProgressChanged(double progress)
        {
            ProgressChanged?.Invoke(this, progress);
        }
    }
}
