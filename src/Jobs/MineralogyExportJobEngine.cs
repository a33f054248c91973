/*
 * Runs a mineralogy export job on a thread-pool thread and reports its state, progress and
 * activity text through events. Start checks the job type, resets progress and queues
 * StartInternal. StartInternal validates the export location, then drives an export process that
 * the factory builds from the job, a cancellation token and two unique directory paths: one in the
 * staging area and one at the export location. The process's progress and description events are
 * forwarded into this engine's properties, whose setters also copy state and progress onto the
 * job. Stop cancels the shared token source, and a change of export location re-checks an idle
 * job.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows;
using Maps.Analytics.Plugin.Common;
using Maps.Analytics.Plugin.Common.PositionCalculator;
using Maps.Analytics.Plugin.Services.NanominAppService;
using Maps.Analytics.Plugin.Services.NanominDatabaseService;
using Maps.Common.PerseusBase;
using Maps.Common.Utils;
using Maps.Plugins.Interfaces;
using MessageDialog = Maps.Plugins.Interfaces.Services.DialogFactoryService.Dialogs.MessageDialog;
using Maps.Plugins.Interfaces.Services.DialogService;
using Maps.Plugins.Services;
using Maps.Analytics.Plugin.Services.ConfigurationService;
using Maps.Analytics.Plugin.Services.MineralogyTileSetExportService;
using Maps.Plugins.Data.FlatfieldCorrection;
using Maps.Plugins.Data.Layers;

namespace Maps.Analytics.Plugin.Jobs
{
    public sealed class MineralogyExportJobEngine : IJobEngine
    {
        private JobState jobState;
        private double progress;
        private string currentActivityDescription;
        /// <summary>
        /// Created for each run in StartInternal and nulled when the run ends; Stop and Dispose
        /// reach it only through null checks.
        /// </summary>
        private CancellationTokenSource cancelTrigger;
        private readonly IConfigurationService configurationService;
        private readonly IMineralogyTileSetExportService mineralogyTileSetExportService;
        private readonly IDialogService dialogService;

        private readonly IMineralogyExportProcessFactory exportProcessFactory;


        /// <summary>
        /// Null when no job has been started or the current job is of another type. The State and
        /// Progress setters dereference it, so CurrentJob must be set before either of them
        /// changes.
        /// </summary>
        private MineralogyExportJob currentMineralogyJob => CurrentJob as MineralogyExportJob;

        /// <summary>
        /// Read from configuration on each access, so a settings change takes effect the next time
        /// it is used.
        /// </summary>
        private string stagingArea =>
            configurationService.Configuration.MineralogyExportStagingArea;

        public MineralogyExportJobEngine(
            IMineralogyExportProcessFactory exportProcessFactory,
            IConfigurationService configurationService,
            IDialogService dialogService, 
            IMineralogyTileSetExportService mineralogyTileSetExportService)
        {
            this.exportProcessFactory = exportProcessFactory;
            this.configurationService = configurationService;
            this.dialogService = dialogService;
            this.mineralogyTileSetExportService = mineralogyTileSetExportService;
            // The subscription lasts for the engine's lifetime and is removed in Dispose.
            this.mineralogyTileSetExportService.MineralogyTileSetExportLocationChanged +=
                MineralogyTileSetExportServiceOnMineralogyTileSetExportLocationChanged;

        }

        /// <summary>
        /// Custom TimeSpan format with escaped separators; a span of 65.42 seconds prints as
        /// 00:01:05.42.
        /// </summary>
        private readonly string performanceTimeLongFormat = @"hh\:mm\:ss\.ff";
        public event EventHandler CanStartChanged;
        public event EventHandler StateChanged;
        public event EventHandler ProgressChanged;
        public event EventHandler Stopped;
        public event EventHandler Completed;
        public event EventHandler CurrentActivityDescriptionChanged;
        public event EventHandler<WarningEventArgs> Warning;
        public event EventHandler<JobErrorEventArgs> Error;

        /// <summary>
        /// Fixed identity reported through EngineGuid.
        /// </summary>
        private static readonly Guid engineGuid = new Guid("{7B752098-AA2B-4E5F-8BD7-69203AA6378A}");
        private bool disposed;

        public Guid EngineGuid => engineGuid;

        public bool UsesMicroscope => false;

        public IJob CurrentJob { get; private set; }

        public bool CanStart => true;

        public bool SupportsStop => true;

        public JobState State
        {
            get => jobState;
            private set
            {
                // Events fire only on a real change, and the job's copy of the state is updated in
                // the same step.
                if (value != jobState)
                {
                    jobState = value;
                    currentMineralogyJob.JobState = value;
                    OnStateChanged();
                }
            }
        }

        public double Progress
        {
            get => progress;
            private set
            {
                // double.Epsilon is the smallest positive double, so any numeric change counts,
                // while setting the same value again raises nothing.
                if (Math.Abs(progress - value) > double.Epsilon)
                {
                    progress = value;
                    currentMineralogyJob.Progress = Progress;
                    OnProgressChanged();
                }
            }
        }

        public string CurrentActivityDescription
        {
            get => currentActivityDescription;
            private set
            {
                if (currentActivityDescription != value)
                {
                    currentActivityDescription = value;
                    OnCurrentActivityDescriptionChanged();
                }
            }
        }


        public bool CanServeJob(IJob job)
        {
            return job is MineralogyExportJob;
        }

        /// <summary>
        /// No prerequisite callback is ever offered; the result only says whether the job type is
        /// served.
        /// </summary>
        public bool CheckPrerequisites(IJob job, out Tuple<string, Func<bool>> tupleCallback)
        {
            tupleCallback = null;
            return CanServeJob(job);
        }

        public void Start(IJob job)
        {
            if (!(job is MineralogyExportJob))
            {
                throw new InvalidOperationException("Incorrect job type given!");
            }

            // CurrentJob is set first because the Progress and State setters write through to the
            // job.
            CurrentJob = job;
            Progress = 0;
            // The setter stays silent when Progress is already 0 from an earlier run, so the event
            // is raised here explicitly to make sure listeners see the reset.
            OnProgressChanged();
          
            CurrentActivityDescription = "Initializing...";
            State = JobState.Starting;

            // Start returns at once; every later state change and event comes from the pool
            // thread.
            ThreadPool.QueueUserWorkItem(o => StartInternal());
        }

        /// <summary>
        /// Only a running job can be stopped; Starting and Pending throw. Cancellation is
        /// cooperative and surfaces later as OperationCanceledException on the worker thread. Once
        /// the steps have ended and their token source is disposed, there is nothing left to stop.
        /// </summary>
        public void Stop()
        {
            if (State != JobState.Running)
            {
                throw new InvalidOperationException("Can only stop when running or paused.");
            }

            try
            {
                cancelTrigger?.Cancel();
            }
            catch (ObjectDisposedException)
            {
            }
        }

        private void StartInternal()
        {
            try
            {
                // The using block disposes the token source as soon as the steps end, which is why
                // Stop tolerates ObjectDisposedException. The finally below clears the field, so a
                // later Stop finds nothing to cancel.
                using (cancelTrigger = new CancellationTokenSource())
                {
                    State = JobState.Running;

                    // 0. Check if the export directory is valid or exists.
                    CheckExportLocationIsValid();

                    // 1. Export the tile set
                    ExportTileSetToSpc();
                }

                // The engine returns to Pending so it can accept another job, while OnCompleted
                // marks the job itself Completed.
                State = JobState.Pending;
                OnCompleted();
            }
            catch (OperationCanceledException)
            {
                // Reached on a user stop and also when the export location check fails, because
                // that check throws OperationCanceledException after marking the job Stopped.
                Log.Info("Mineralogy export job " + currentMineralogyJob.MineralogyTileLayer.DisplayName + " stopped.");
                Progress = 0;
                State = JobState.Pending;
                OnStopped();
            }
            catch (Exception ex)
            {
                // Any other failure returns the engine to Pending and passes the exception to
                // Error subscribers.
                Log.Error("Error during mineralogy export job", ex);
                State = JobState.Pending;
                OnError(ex);
            }
            finally
            {
                cancelTrigger = null;
            }
        }

        private void CheckExportLocationIsValid()
        {
            if (CurrentJob == null)
            {
                return;
            }

            // An invalid location marks the job as unable to start, sets State to Stopped and
            // shows a warning dialog naming the configured location. It then throws
            // OperationCanceledException, so callers unwind through the stop path rather than the
            // error path.
            if (!mineralogyTileSetExportService.CurrentExportLocationIsValid())
            {
                currentMineralogyJob.CanBeStarted = false;
                currentMineralogyJob.ErrorMessage = "Data Export Location is not setup or is invalid. Please update this in Options > Settings > Analytics";
                State = JobState.Stopped;

                dialogService.ShowMessage(
                    "Invalid Export Location",
                    $"The export location {configurationService.Configuration.MineralogyTileSetExportLocation} is invalid. Please ensure that the export location exists and has write access.",
                    MessageDialog.ButtonPreset.Ok,
                    MessageDialog.DialogIcon.Warning);

                throw new OperationCanceledException();
            }

            // A valid location clears any earlier error, so the job can be started again.
            currentMineralogyJob.CanBeStarted = true;
            currentMineralogyJob.ErrorMessage = null;
        }


        private void ExportTileSetToSpc()
        {
            var performanceTimer = DateTime.Now;

            var mineralogyTileLayer = currentMineralogyJob.MineralogyTileLayer;
            var currentExportLocation = configurationService.Configuration.MineralogyTileSetExportLocation;
            // When the job has a project directory, it becomes a subfolder of the configured
            // export location.
            if (!string.IsNullOrEmpty(currentMineralogyJob.MineralogyProjectExportDirectory))
            {
                currentExportLocation = Path.Combine(currentExportLocation,
                    currentMineralogyJob.MineralogyProjectExportDirectory);
            }

            // The staging name is made unique first, and the final name starts from it, so the two
            // can differ. For example, if "Rock" is already staged the local name becomes "Rock
            // (2)", and if "Rock (2)" also exists at the export location the final name becomes
            // "Rock (2) (2)".
            var localExportName = GetUniqueDirectoryName(mineralogyTileLayer.DisplayName, stagingArea);
            var finalExportName = GetUniqueDirectoryName(localExportName, currentExportLocation);

            // The staging root is created before the process is built with a path inside it.
            CreateStagingAreaIfNeeded();

            // The process is disposed only after the inner finally has detached its events.
            using (var process = exportProcessFactory.Create(currentMineralogyJob, cancelTrigger.Token, Path.Combine(stagingArea, localExportName), Path.Combine(currentExportLocation, finalExportName)))
            {
                try
                {
                    process.ProgressChanged += Process_ProgressChanged;
                    process.DescriptionChanged += Process_DescriptionChanged;

                    process.Start();
                }
                catch (OperationCanceledException e)
                {
                    // A stop raised inside the process is logged, State is set to Stopped and the
                    // exception is rethrown with a message, so StartInternal's stop path runs and
                    // returns the engine to Pending.
                    Log.Info("user cancelled mineralogy export action");
                    State = JobState.Stopped;

                    throw new OperationCanceledException("User cancelled export job", e);
                }
                finally
                {
                    process.ProgressChanged -= Process_ProgressChanged;
                    process.DescriptionChanged -= Process_DescriptionChanged;
                }
            }

            Log.Info($"Time to export tile set and move to spc (total): " + (DateTime.Now - performanceTimer).ToString(performanceTimeLongFormat));
        }
        
        private void Process_ProgressChanged(object sender, double newProgress)
        {
            Progress = newProgress;
        }

        private void Process_DescriptionChanged(object sender, string newDescription)
        {
            CurrentActivityDescription = newDescription;
        }

        private string GetUniqueDirectoryName(string desiredFolderName, string rootDirectory)
        {
            var uniquename = desiredFolderName;

            // if uniquename already exists where specified, append an incremental number to it until we get something unique
            int uniqueCounter = 2;
            // The counter starts at 2, so names run "Scan", "Scan (2)", "Scan (3)". Each candidate
            // is the original name plus a number, never a suffix added to a suffix.
            while (Directory.Exists(Path.Combine(rootDirectory, uniquename)))
            {
                uniquename = string.Format("{0} ({1})", desiredFolderName, uniqueCounter);
                uniqueCounter++;
            }

            return uniquename;
        }

        private void CreateStagingAreaIfNeeded()
        {
            try
            {
                // CreateDirectory does not fail when the folder already exists. Any failure is
                // rewrapped with the staging path and reaches StartInternal's error path.
                Directory.CreateDirectory(stagingArea);
            }
            catch (Exception e)
            {
                throw new Exception($"Unable to create mineralogy export staging area at :{stagingArea}", e);
            }
        }

        private void MineralogyTileSetExportServiceOnMineralogyTileSetExportLocationChanged(object sender, EventArgs e)
        {
            // Only an idle engine that holds a job re-checks the location; a running export is
            // left alone.
            if (currentMineralogyJob != null && State == JobState.Pending)
            {
                // An invalid location marks the job unstartable; the idle engine stays Pending and
                // nothing is thrown into the settings change or the file watcher.
                try
                {
                    CheckExportLocationIsValid();
                }
                catch (OperationCanceledException)
                {
                    // The check set State to Stopped before throwing, so the state is put back
                    // here, which raises StateChanged twice.
                    State = JobState.Pending;
                }
            }
        }
          
        private void OnCanStartChanged() => CanStartChanged?.Invoke(this, EventArgs.Empty);
        private void OnStateChanged() => StateChanged?.Invoke(this, EventArgs.Empty);
        private void OnProgressChanged() => ProgressChanged?.Invoke(this, EventArgs.Empty);
        private void OnStopped() => Stopped?.Invoke(this, EventArgs.Empty);
        private void OnCompleted()
        {
            currentMineralogyJob.JobState = JobState.Completed;
            Completed?.Invoke(this, EventArgs.Empty);
        }
        private void OnCurrentActivityDescriptionChanged() =>
            CurrentActivityDescriptionChanged?.Invoke(this, EventArgs.Empty);

        private void OnWarning(string warning, bool askToContinue) => Warning?.Invoke(this, new WarningEventArgs(warning, askToContinue));
        private void OnError(Exception ex) => Error?.Invoke(this, new JobErrorEventArgs(ex));

       #region IDisposable Implementation
        public void Dispose() { Dispose(true); }
      
        private void Dispose(bool disposing)
        {
            // Calls after the first do nothing.
            if (!disposing || disposed)
            {
                return;
            }
            disposed = true;

            mineralogyTileSetExportService.MineralogyTileSetExportLocationChanged -=
                MineralogyTileSetExportServiceOnMineralogyTileSetExportLocationChanged;
            // Disposes a token source only while a run is still in progress; after a run the field
            // is already null.
            cancelTrigger?.Dispose();
        }
        #endregion
    }
}
