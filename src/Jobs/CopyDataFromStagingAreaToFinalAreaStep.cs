using Maps.Common.Utils;
using Maps.Plugins.Services;
using System;
using System.Threading;

namespace Maps.Analytics.Plugin.Jobs
{
    /// <summary>
    /// Copies the mineralogy project from the local directory to the network directory
    /// </summary>
    public class CopyDataFromStagingAreaToFinalAreaStep : MineralogyExportJobStep
    {
        private string localExportDir;
        private string finalExportDir;
        private readonly IDirectoryActionFactory directoryActionFactory;

        /// <summary>
        /// Counts total attempts, not just retries. With 15, the copy runs at most 15 times before
        /// the step fails.
        /// </summary>
        public int MaxRetryAttempts { get; set; } = 15;

        public CopyDataFromStagingAreaToFinalAreaStep( MineralogyExportJob currentMineralogyJob, CancellationToken cancellationToken, IDirectoryActionFactory directoryActionFactory, string localExportDir, string finalExportDir ) : base(currentMineralogyJob, cancellationToken)
        {
            this.directoryActionFactory = directoryActionFactory;
            this.localExportDir = localExportDir;
            this.finalExportDir = finalExportDir;
        }

        public override void RunStep()
        {
            // Report progress
            Description = "Moving data to Nanomin PC";

            Log.Info("Copying mineralogy project from staging area to final location.");
            // try to move up to MaxRetryAttempts times in the case of intermittent network outages.
            int retry = 1;
            bool success = false;
            Exception moveFailException = null;
            // Loops until the first success or until retry passes MaxRetryAttempts. Zero or less
            // means no attempt is made and the step throws at once.
            while ( false == success && retry <= MaxRetryAttempts )
            {
                try
                {
                    // Keep this running until we get a moved copy of the project on the network share.
                    CheckForStopRequest();

                    // Use the directory copier to copy all subdirectories and files from the local dir to the network dir.
                    var copyProjectToNetworkAction = directoryActionFactory.CreateDirectoryCopier( localExportDir, finalExportDir, CancelToken, null );

                    // A new copier is created on each attempt, so this handler is attached once
                    // per attempt and progress restarts at zero.
                    copyProjectToNetworkAction.ProgressChanged += ( o, progress ) =>
                    {
                        StepProgress = progress / 100.0;
                    };

                    copyProjectToNetworkAction.Start();

                    success = true;

                    moveFailException = null;
                }
                catch ( OperationCanceledException ex )
                {
                    // Cancellation is rethrown at once and is not retried, so a cancel request
                    // ends the step without further attempts.
                    throw new OperationCanceledException( "user canceled copy of mineralogy tile set", ex );
                }
                catch ( Exception ex )
                {
                    // keep the last failure to report it after too many retries
                    moveFailException = ex;

                    Log.Warning( $"Failed to copy mineralogy project to final export location. Attempt #{retry}/{MaxRetryAttempts}.\n\n" +
                        $"project to move:\n{localExportDir}\nto\n{finalExportDir}", ex );

                    // Log retry in Description
                    Description = $"Moving failed. Retrying...({retry}/{MaxRetryAttempts} retries)";

                    // Reset progress to zero.
                    StepProgress = 0;

                    // Every other exception counts as a transient failure and uses up one attempt.
                    ++retry;
                }
            }
            
            // If for some reason we've failed to move the project after retries, 
            // throw an exception with the last caught exception.
            if ( false == success )
            {
                // Throw a new exception with the last move copy exception as the inner exception
                throw new Exception( $"Failed to copy the exported mineralogy project to the {finalExportDir}.\n", moveFailException );
            }

            // Consider this step complete
            StepProgress = 1.0;
        }
    }
}
