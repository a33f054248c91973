/*
 * Backs the BSE threshold and BSE calibration widgets for a tile layer's dataset. StartWatching
 * binds it to a threshold object and to the currently selected layer: it loads or creates that
 * layer's analytics data, subscribes to calibration, connection and acquisition-parameter events,
 * and refreshes the calibration state when the configuration supports it. Acquisition-parameter
 * changes pass through a 500 ms debounce timer before the calibration is looked up again. Two
 * commands start workflows, and their availability is re-queried on job-state, selection and
 * workflow events. OnDispose removes every subscription and disposes the timer.
 */
using Fei.Types;
using Maps.Analytics.Plugin.Common;
using Maps.Analytics.Plugin.Controls.Workflow;
using Maps.Analytics.Plugin.Controls.Workflow.SegmentationWizard;
using Maps.Analytics.Plugin.Services.AnalyticsLayerDataService;
using Maps.Analytics.Plugin.Services.BseCalibrationService;
using Maps.Analytics.Plugin.Services.NanominAppService;
using Maps.Common.PerseusBase;
using Maps.Plugins.Interfaces;
using Maps.Plugins.Interfaces.Services;
using Maps.Plugins.Interfaces.Services.AnalyticsService;
using Maps.Plugins.Interfaces.Services.DialogFactoryService.Dialogs.MessageDialog;
using Maps.Plugins.Interfaces.Services.DialogService;
using Maps.Plugins.Interfaces.Workflow;
using Maps.Plugins.Services;
using Maps.Plugins.Services.AnalyticsService;
using Maps.Plugins.ViewModels;
using System;
using System.Linq;
using System.Timers;

namespace Maps.Analytics.Plugin.Controls.SetupTab.DatasetParameters.BseImageParameter
{
    public class BseImageParameterViewModel : DatasetParameterViewModelBase
    {
        /// <summary>
        /// This is the threshold object being watched; it stores the threshold as a fraction, which
        /// BsePercentage converts to and from percent.
        /// </summary>
        private Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.Dataset
            .AnalyticsDatasetParameters.IAnalyticsBseThreshold bseThreshold;

        private AnalyticsLayerData currentAnalyticsLayerData;
        /// <summary>
        /// The tile layer whose acquisition parameter changes are watched.
        /// </summary>
        private ITileLayer watchedTileLayer;
        /// <summary>
        /// Restarted on every acquisition-parameter change, so a burst of changes leads to one
        /// calibration lookup. OnDispose sets it to null, and the Elapsed handler checks for that
        /// under lockDebounceTimer.
        /// </summary>
        private Timer debounceTimer;
        private readonly object lockDebounceTimer = new object();

        #region Services

        /// <summary>
        /// Each service property looks up its service on every access instead of caching it.
        /// </summary>
        private ISelectionService selectionService => Maps.Analytics.Plugin.Services.AnalyticsServices.Get<ISelectionService>();
        private ISelectionServiceHandler selectionServiceHandler => Maps.Common.Services.MapsServices.GetService<ISelectionServiceHandler>();
        private IBseCalibrationService bseCalibrationService => Maps.Analytics.Plugin.Services.AnalyticsServices.Get<IBseCalibrationService>();
        private IDialogService dialogService => Maps.Analytics.Plugin.Services.AnalyticsServices.Get<IDialogService>();
        private IAnalyticsService analyticsService => Maps.Analytics.Plugin.Services.AnalyticsServices.Get<IAnalyticsService>();
        private IWorkflowService workflowService => Maps.Analytics.Plugin.Services.AnalyticsServices.Get<IWorkflowService>();
        private IAcquisitionJobDirector jobDirector => Maps.Analytics.Plugin.Services.AnalyticsServices.Get<IAcquisitionJobDirector>();
        private Services.ConfigurationService.IConfigurationService configurationService => Maps.Analytics.Plugin.Services.AnalyticsServices
            .Get<Services.ConfigurationService.IConfigurationService>();

        private IAnalyticsLayerDataService analyticsLayerDataService => Maps.Analytics.Plugin.Services.AnalyticsServices.Get<IAnalyticsLayerDataService>();

        private INanominAppService nanominAppService => Maps.Analytics.Plugin.Services.AnalyticsServices.Get<INanominAppService>();
        #endregion

        #region Commands
        public IMapsCommand EditBseSettingsCommand { get; }
        public IMapsCommand StartBseWorkflowCommand { get; }
        #endregion

        #region Properties

        /// <summary>
        /// Converts between the Percentage shown in the view and the fraction stored in the
        /// threshold object. For a Percentage with RawValue 35, the setter stores 0.35, and the
        /// getter builds a Percentage from 0.35 * 100 = 35.
        /// </summary>
        public Percentage BsePercentage
        {
            get { return GetBseThreshold() ; }
            set
            {
                SetBseThreshold(value);
                OnPropertyChanged(nameof(BsePercentage));
            }
        }
        private bool bseCalibrationExists;
        public bool BseCalibrationExists
        {
            get { return bseCalibrationExists; }
            set
            {
                bseCalibrationExists = value;
                OnPropertyChanged();
            }
        }

        public bool IsBseCalibrationSupported => configurationService.Configuration.BseCalibrationSupported;

        /// <summary>
        /// Read live from the Nanomin service; the change notification comes from the connection
        /// event hooked in ReHookupEvents.
        /// </summary>
        public bool IsConnectedToNanomin => nanominAppService.IsNanominConnected;

        /// <summary>
        /// The connection check comes first, so without a Nanomin connection that message shows
        /// even when a calibration is also missing. With both a connection and a calibration, the
        /// tooltip is empty.
        /// </summary>
        public string CalibrationWarningIconToolTip
        {
            get
            {
                if (!IsConnectedToNanomin)
                {
                    return "Connection to the Nanomin service is required to run calibration. Please make sure Nanomin service is running on the support PC.";
                }
                else if (!BseCalibrationExists)
                {
                    return "Missing BSE calibration for this tile sets imaging settings. Please run calibration to create one.";
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        private string timeSinceLastCalibrationMessage;
        public string TimeSinceLastCalibrationMessage
        {
            get { return timeSinceLastCalibrationMessage; }
            set
            {
                timeSinceLastCalibrationMessage = value;
                OnPropertyChanged();
            }
        }


        #endregion

        /// <summary>
        /// The job-state, selection and workflow subscriptions made here last for the object's
        /// lifetime and are removed in OnDispose. StartWatching adds the per-layer subscriptions
        /// later.
        /// </summary>
        public BseImageParameterViewModel()
        {
            EditBseSettingsCommand = new MapsCommand(_ => EditBseSettings(), _ => CanEditBseSettings(), nameof(EditBseSettingsCommand));
            jobDirector.StateChanged += JobDirector_StateChanged;
            selectionServiceHandler.SelectedLayersChanged += SelectionServiceHandler_SelectedLayersChanged;
            
            // Only AcquisitionParameterChanged starts this timer, and UpdateBseCalibrationState
            // stops it, so it fires once per burst of changes.
            debounceTimer = new Timer(500);
            debounceTimer.Elapsed += DebounceTimer_Elapsed;

            workflowService.WorkflowStarted += WorkflowService_WorkflowStarted;
            workflowService.WorkflowEnded += WorkflowService_WorkflowEnded;
            StartBseWorkflowCommand = new MapsCommand(_ => StartBseWorkflow(), _ => CanStartBseWorkflow(), nameof(StartBseWorkflowCommand));
        }

        /// <summary>
        /// Both commands check the job director's state, so their availability is re-queried
        /// whenever that state changes.
        /// </summary>
        private void JobDirector_StateChanged(object sender, EventArgs e)
        {
            EditBseSettingsCommand.RaiseCanExecuteChanged();
            StartBseWorkflowCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Only the edit command depends on how many layers are selected.
        /// </summary>
        private void SelectionServiceHandler_SelectedLayersChanged(object sender, EventArgs e)
        {
            EditBseSettingsCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// CanStartBseWorkflow checks WorkflowInProgress, so starting or ending any workflow
        /// re-queries it.
        /// </summary>
        private void WorkflowService_WorkflowStarted(object sender, EventArgs e)
        {
            StartBseWorkflowCommand.RaiseCanExecuteChanged();
        }

        private void WorkflowService_WorkflowEnded(object sender, EventArgs e)
        {
            StartBseWorkflowCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Unsubscribing the previous threshold object first keeps its later value changes from
        /// refreshing BsePercentage. The remaining steps all use the layer that is selected at the
        /// time of this call.
        /// </summary>
        public void StartWatching(Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.Dataset.AnalyticsDatasetParameters.IAnalyticsBseThreshold newBseThreshold)
        {
            if (bseThreshold != null)
            {
                // remove watch on previous watched
                bseThreshold.ValueChanged -= BseThreshold_ValueChanged;
            }

            bseThreshold = newBseThreshold;
            bseThreshold.ValueChanged += BseThreshold_ValueChanged;

            LoadCurrentLayerData();
            
            ReHookupEvents();

            // calibration widget
            if (IsBseCalibrationSupported)
            {
                // initial calibration state
                UpdateBseCalibrationState();
            }
            UpdateParameterWatched(newBseThreshold);
            OnPropertyChanged(nameof(BsePercentage));
        }

        private void BseThreshold_ValueChanged()
        {
            OnPropertyChanged(nameof(BsePercentage));
        }
        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread when no synchronizing object
        /// is set. The lock and the null check keep this handler from running the update after
        /// OnDispose has disposed and cleared the timer.
        /// </summary>
        private void DebounceTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            lock (lockDebounceTimer)
            {
                if (debounceTimer != null && IsBseCalibrationSupported)
                {
                    UpdateBseCalibrationState();
                }
            }
        }

        /// <summary>
        /// Uses the current layer's existing analytics data. It creates new data when the service
        /// returns none, or returns data that is not an AnalyticsLayerData.
        /// </summary>
        private void LoadCurrentLayerData()
        {
            ILayer currentLayer = selectionService.CurrentLayer;
            currentAnalyticsLayerData = analyticsLayerDataService.GetLayerData(currentLayer) as AnalyticsLayerData;
            if (currentAnalyticsLayerData == null)
            {
                currentAnalyticsLayerData = analyticsLayerDataService.CreateLayerData(currentLayer) as AnalyticsLayerData;
            }
        }

        /// <summary>
        /// Each handler is removed before it is added, so repeated StartWatching calls do not stack
        /// duplicate subscriptions on the same event.
        /// </summary>
        private void ReHookupEvents()
        {
            // remove watchers
            nanominAppService.IsConnectedToNanominWcfServiceChanged -= NanominAppServiceOnIsConnectedToNanominWcfServiceChanged;
            // hookup watcher
            nanominAppService.IsConnectedToNanominWcfServiceChanged += NanominAppServiceOnIsConnectedToNanominWcfServiceChanged;

            // remove watchers
            bseCalibrationService.CalibrationCreated -= BseCalibrationService_CalibrationCreated;
            // hookup watcher
            bseCalibrationService.CalibrationCreated += BseCalibrationService_CalibrationCreated;

            // remove watchers 
            if (watchedTileLayer != null)
            {
                watchedTileLayer.AcquisitionParameterChanged -= AcquisitionParameterChanged;
            }

            // Only the layer current at hookup time is watched, until StartWatching or OnDispose
            // runs again.
            watchedTileLayer = selectionService.CurrentLayer as ITileLayer;
            if (watchedTileLayer != null)
            {
                // hookup watcher 
                watchedTileLayer.AcquisitionParameterChanged += AcquisitionParameterChanged;
            }
        }

        private void NanominAppServiceOnIsConnectedToNanominWcfServiceChanged(object sender, EventArgs e)
        {
            OnPropertyChanged(nameof(IsConnectedToNanomin));
        }

        /// <summary>
        /// Stop followed by Start restarts the 500 ms countdown. Changes arriving 200 ms apart keep
        /// postponing the lookup until 500 ms after the last one.
        /// </summary>
        private void AcquisitionParameterChanged(object sender,
       System.ComponentModel.PropertyChangedEventArgs e)
        {
            debounceTimer.Stop();
            debounceTimer.Start();
        }

        private void BseCalibrationService_CalibrationCreated(object sender, EventArgs e)
        {
            // calibration widget
            if (IsBseCalibrationSupported)
            {
                // update calibration state
                UpdateBseCalibrationState();
            }
        }

        private void SetBseThreshold(Percentage newBseThreshold)
        {
            bseThreshold.Value = newBseThreshold.RawValue / 100.0;
        }

        private Percentage GetBseThreshold()
        {
            return new Percentage(bseThreshold.Value * 100);
        }

        /// <summary>
        /// Opens the segmentation wizard, limited to the BSE threshold, for the current tile layer.
        /// If a workflow is already in progress, a message is shown instead; if the wizard is not
        /// registered, this throws.
        /// </summary>
        private void EditBseSettings()
        {
            if (workflowService.WorkflowInProgress)
            {
                // Can only have one workflow at a time
                dialogService.ShowMessage("Workflow in progress", "A workflow is currently in progress. You must exit that workflow to start a new one.",
                                          ButtonPreset.Ok, DialogIcon.Information);
                return;
            }

            var workflow = workflowService.GetWorkflow(typeof(SegmentationWizardWorkflow)) as SegmentationWizardWorkflow;
            if (workflow == null)
            {
                throw new InvalidOperationException("Segmentation wizard workflow not found!");
            }

            var layer = selectionService.CurrentLayer as ITileLayer;

            // The wizard takes the threshold as a short on a 0-255 scale, read from the layer's
            // dataset parameters. A fraction of 0.5 gives 127.5, which the cast truncates to 127.
            workflow.SetupForOnlyBseThreshold(layer, (short)(layer.GetAnalyticsDataset().DatasetParameters.BseThreshold.Value * 255));

            workflowService.StartWorkflow(workflow);
        }

        /// <summary>
        /// Raising the tooltip change here refreshes it every time the command's availability is
        /// re-queried. Editing needs analytics to be available for exactly one selected tile layer
        /// that still has unacquired tiles, and no job that is acquiring or stitching.
        /// </summary>
        private bool CanEditBseSettings()
        {
            OnPropertyChanged(nameof(CanEditBseSettingsToolTip));
            if (analyticsService.IsAvailable && selectionService.SelectedLayers.Count == 1 &&
                selectionService.CurrentLayer is ITileLayer tileLayer &&
                analyticsService.AnalyticsAvailableForLayer(tileLayer) &&
                 tileLayer.AllTilesAreAcquired == false)
            {
                // Unable to start segmentation wizard while a job is running
                return jobDirector.State != JobState.Acquiring && jobDirector.State != JobState.Stitching;
            }

            return false;
        }

        /// <summary>
        /// Shows the selection message only when the number of selected layers is not exactly one;
        /// every other blocking reason keeps the default text.
        /// </summary>
        public string CanEditBseSettingsToolTip
        {
            get
            {
                var tooltip = "Adjust Background BSE threshold";
                if (selectionService.SelectedLayers.Count != 1)
                    tooltip = "Multiple layers are currently selected. To edit BSE setting, select only this tile set in the layer tree.";

                return tooltip;
            }
        }

        /// <summary>
        /// Finds the calibration for the current tile layer's imaging settings through the layer's
        /// analytics consumer. It then sets BseCalibrationExists and the age message from the
        /// result; when there is no calibration, the message is cleared to null.
        /// </summary>
        private void UpdateBseCalibrationState()
        {
            // Not stopping timer could cause this to be called multiple times.
            debounceTimer.Stop();

            // grab current layer
            ITileLayer currentLayer = selectionService.CurrentLayer as ITileLayer;

            // analytics consumer
            IAnalyticsConsumer analyticsConsumer = analyticsService.GetAnalyticsConsumer(currentLayer.PluginGuid);

            IAnalyticsConsumerImagingSettings analyticsConsumerImagingSettings = analyticsConsumer.GetImagingSettingsForTileLayer(currentLayer);

            BseCalibration bseCalibration = bseCalibrationService.GetCalibrationForImageSettings(analyticsConsumerImagingSettings);
           

            if (bseCalibration != null)
            {
                BseCalibrationExists = true;
                TimeSinceLastCalibrationMessage = CalculateTimeSinceLastCalibration(bseCalibration);
            }
            else
            {
                BseCalibrationExists = false;
                TimeSinceLastCalibrationMessage = null;
            }
        }

        /// <summary>
        /// Starts the first registered workflow that is a BseCalibrationWorkflow, and throws when
        /// there is none.
        /// </summary>
        private void StartBseWorkflow()
        {
            var workflow = workflowService.GetWorkflows().FirstOrDefault(w => w is BseCalibrationWorkflow);
            if (workflow == null)
            {
                throw new InvalidOperationException("No bse workflow found to start.");
            }

            workflowService.StartWorkflow(workflow);
        }

        private bool CanStartBseWorkflow()
        {
            // Calibration may start only while no job runs (the job director is idle or reports a
            // completed job) and no other workflow is in progress.
            return (jobDirector.State == JobState.Idle || jobDirector.State == JobState.Completed) && !workflowService.WorkflowInProgress;
        }

        /// <summary>
        /// Measures the age from local time and picks the largest unit the age strictly exceeds,
        /// truncating to whole units. For example, 10 days gives "Over a week (10 days)" and 3.5
        /// days gives "3 days". Exactly 24 hours is not over one day, so it gives "24 hours".
        /// </summary>
        private string CalculateTimeSinceLastCalibration(BseCalibration currentCalibration)
        {
            var suffix = " since calibration was last run.";
            var now = DateTime.Now;
            var ts = now - currentCalibration.SaveDate;
            if (ts > TimeSpan.FromDays(7))
            {
                return $"Over a week ({(int)ts.TotalDays} days)" + suffix;
            }
            else if (ts > TimeSpan.FromDays(1))
            {
                return $"{(int)ts.TotalDays} days" + suffix;
            }
            else if (ts > TimeSpan.FromHours(1))
            {
                return $"{(int)ts.TotalHours} hours" + suffix;
            }
            else if (ts > TimeSpan.FromMinutes(1))
            {
                return $"{(int)ts.TotalMinutes} minutes" + suffix;
            }
            else
            {
                return ("Less than a minute ago" + suffix) ;
            }
        }

        /// <summary>
        /// The timer is disposed and nulled under the same lock the Elapsed handler takes, so an
        /// elapsed event already queued sees the null and skips the update. The remaining lines
        /// remove the handlers added in the constructor, StartWatching and ReHookupEvents.
        /// </summary>
        protected override void OnDispose(bool disposing)
        {
            if (disposing)
            {
                lock (lockDebounceTimer)
                {
                    if (debounceTimer != null)
                        debounceTimer.Elapsed -= DebounceTimer_Elapsed;
                    debounceTimer?.Dispose();
                    debounceTimer = null;
                }

                if (bseThreshold != null)
                {
                    // remove watch on previous watched
                    bseThreshold.ValueChanged -= BseThreshold_ValueChanged;
                }

                // remove watchers
                nanominAppService.IsConnectedToNanominWcfServiceChanged -= NanominAppServiceOnIsConnectedToNanominWcfServiceChanged;

                // remove watchers
                bseCalibrationService.CalibrationCreated -= BseCalibrationService_CalibrationCreated;

                if (watchedTileLayer != null)
                {
                    watchedTileLayer.AcquisitionParameterChanged -= AcquisitionParameterChanged;
                }

                jobDirector.StateChanged -= JobDirector_StateChanged;
                selectionServiceHandler.SelectedLayersChanged -= SelectionServiceHandler_SelectedLayersChanged;
                workflowService.WorkflowStarted -= WorkflowService_WorkflowStarted;
                workflowService.WorkflowEnded -= WorkflowService_WorkflowEnded;
            }

            base.OnDispose(disposing);
        }
    }
}
