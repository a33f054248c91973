using Maps.Common.Utils;
using Maps.Plugins.Services;
using System.Threading;

namespace Maps.Analytics.Plugin.Jobs
{
    /// <summary>
    /// Deletes the local staging copy of the exported mineralogy project
    /// </summary>
    public class CleanUpStagingAreaStep : MineralogyExportJobStep
    {
        private string localExportedDir;
        private IDirectoryActionFactory directoryActionFactory;

        public CleanUpStagingAreaStep(MineralogyExportJob currentMineralogyJob, CancellationToken cancellationToken, IDirectoryActionFactory directoryActionFactory, string localExportedDir) : base(currentMineralogyJob, cancellationToken)
        {
            this.directoryActionFactory = directoryActionFactory;
            this.localExportedDir = localExportedDir;
        }

        public override void RunStep()
        {
            // Report progress - on this step we are cleaning up the staging area.
            Description = "Cleaning up staging area";
            Log.Info("Cleaning up original copy in staging area.");

            var deleteDirtyProjectAction = directoryActionFactory.CreateDirectoryDeleter(localExportedDir, CancelToken);
            // The deleter reports 0 to 100; dividing by 100.0 scales it to the 0 to 1 range used
            // for step progress, so 50 gives 0.5.
            deleteDirtyProjectAction.ProgressChanged += (o, progress) =>
            {
                StepProgress = progress / 100.0;
            };

            // Runs on this thread; a failure or cancellation propagates, and no progress of 1.0 is
            // reported in that case.
            deleteDirtyProjectAction.Start();

            // Consider this step complete
            StepProgress = 1.0;
        }
    }
}
