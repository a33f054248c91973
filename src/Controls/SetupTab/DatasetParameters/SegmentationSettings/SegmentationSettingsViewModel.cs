using System;
using System.Collections.ObjectModel;
using System.Linq;
using Maps.Analytics.Plugin.Controls.Workflow.SegmentationWizard;
using Maps.Analytics.Plugin.Services;
using Maps.Analytics.Plugin.Services.SegmentationSettingsFileHandlerService;
using Maps.Common.PerseusBase;
using Maps.Plugins.Interfaces;
using Maps.Plugins.Interfaces.Services;
using Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.Dataset;
using Maps.Plugins.ViewModels;

namespace Maps.Analytics.Plugin.Controls.SetupTab.DatasetParameters.SegmentationSettings
{
    /// <summary>
    /// Backs the segmentation settings picker and the command that launches the segmentation wizard
    /// for the current dataset.
    /// </summary>
    public class SegmentationSettingsViewModel : ViewModelBase
    {
        private IAnalyticsDataset currentDataSet;

        private ISelectionService selectionService =>
            AnalyticsServices.Get<ISelectionService>();

        private IWorkflowService workflowService =>
            AnalyticsServices.Get<IWorkflowService>();

        private IAcquisitionJobDirector jobDirector =>
            AnalyticsServices.Get<IAcquisitionJobDirector>();

        private ISegmentationSettingsFileHandlerService segmentationSettingsFileHandlerService =>
           AnalyticsServices.Get<ISegmentationSettingsFileHandlerService>();

        public string SelectedSettings
        {
            get
            {
                // This can occur when no datasets have been opened yet.
                if (currentDataSet == null)
                {
                    return "Default";
                }

                // This is for when a project is opened and a dataset
                // was not yet created using segmentation. It's selected right away.
                if (string.IsNullOrEmpty(currentDataSet.SegmentationSettingsName))
                {
                    // A getter with a side effect: reading the property writes the first available
                    // name into the dataset. First throws if no settings exist yet.
                    currentDataSet.SegmentationSettingsName = AvailableSettings.First();
                }

                return currentDataSet.SegmentationSettingsName;
            }
            set
            {
                if (currentDataSet != null)
                {
                    currentDataSet.SegmentationSettingsName = value;
                }
                OnPropertyChanged(nameof(SelectedSettings));
            }
        }

        /// <summary>
        /// The collection of possible settings names.
        /// </summary>
        public ObservableCollection<string> AvailableSettings { get; private set; } = new ObservableCollection<string>();

        /// <summary>
        /// The command to start the segmentation wizard.
        /// </summary>
        public IMapsCommand StartSegmentationWizardWorkflowCommand { get; }

        public SegmentationSettingsViewModel()
        {
            // The command can run only while the acquisition job director is Ready and a dataset
            // is watched; JobDirector_StateChanged and StartWatching re-query it.
            StartSegmentationWizardWorkflowCommand = new MapsCommand(_ => StartSegmentationWizardWorkflow(), CanStartSegmentationWizard);
            jobDirector.StateChanged += JobDirector_StateChanged;

            foreach (var settingsName in segmentationSettingsFileHandlerService.AllSettingsNames)
            {
                AvailableSettings.Add(settingsName);
            }
            segmentationSettingsFileHandlerService.SettingsCollectionChanged += RefreshAvailableSettings;
        }

        protected override void OnDispose(bool disposing)
        {
            if (disposing)
            {
                // Unsubscribe events only if needed - the dataset can be null.
                if (currentDataSet != null)
                {
                    currentDataSet.SegmentationSettingsNameChanged -= CurrentDataSet_SegmentationSettingsNameChanged;
                }
                segmentationSettingsFileHandlerService.SettingsCollectionChanged -= RefreshAvailableSettings;
                jobDirector.StateChanged -= JobDirector_StateChanged;
            }

            base.OnDispose(disposing);
        }

        private void JobDirector_StateChanged(object sender, EventArgs e)
        {
            StartSegmentationWizardWorkflowCommand.RaiseCanExecuteChanged();
        }

        /// <param name="newDataSet">Newly selected dataset.</param>
        public void StartWatching(IAnalyticsDataset newDataSet)
        {
            // Unsubscribe events only if needed - the dataset can be null.
            if (currentDataSet != null)
            {
                currentDataSet.SegmentationSettingsNameChanged -= CurrentDataSet_SegmentationSettingsNameChanged;
            }

            // newDataSet must not be null, since the next line subscribes to it without a check.
            currentDataSet = newDataSet;
            // It is currently not possible to directly change the segmentation settings from this UI.
            // But the UI would need to react to changes if it should be necessary in the future.
            currentDataSet.SegmentationSettingsNameChanged += CurrentDataSet_SegmentationSettingsNameChanged;
            OnPropertyChanged(nameof(SelectedSettings));
            StartSegmentationWizardWorkflowCommand.RaiseCanExecuteChanged();
        }

        private bool CanStartSegmentationWizard()
        {
            return jobDirector.State == JobState.Ready && currentDataSet != null;
        }

        private void CurrentDataSet_SegmentationSettingsNameChanged()
        {
            OnPropertyChanged(nameof(SelectedSettings));
        }

        private void RefreshAvailableSettings()
        {
            // Read before Clear, because the getter rewrites an empty name from AvailableSettings
            // and would fail on an emptied list.
            var currentSettingsName = SelectedSettings;

            AvailableSettings.Clear();
            foreach (var settingsName in segmentationSettingsFileHandlerService.AllSettingsNames)
            {
                AvailableSettings.Add(settingsName);
            }

            // Try to select the name as before if that is available. If not switch to first one.
            var index = AvailableSettings.IndexOf(currentSettingsName);
            // Keeps the earlier name if it still exists, otherwise the first entry; index 0 throws
            // if the service returns no names.
            SelectedSettings = AvailableSettings[index == -1 ? 0 : index];

            OnPropertyChanged(nameof(AvailableSettings));
        }

        private void StartSegmentationWizardWorkflow()
        {
            var segmentationWizard = workflowService.GetWorkflow(typeof(SegmentationWizardWorkflow)) as SegmentationWizardWorkflow;
            if (segmentationWizard == null)
            {
                throw new InvalidOperationException("No segmentation wizard found to start.");
            }

            // The BSE threshold is a 0..1 fraction scaled to a byte range, e.g. 0.5 becomes 127
            // after truncation.
            var threshold = (short)(currentDataSet.DatasetParameters.BseThreshold.Value * 255.0);
            // The grain size is saved in meters - but the UI expects micrometers
            var grainSizeInUm = currentDataSet.DatasetParameters.GrainSize.Value * 1e6;

            // The current layer is passed as null when it is not a tile layer.
            segmentationWizard.SetupForFullWorkflow(selectionService.CurrentLayer as ITileLayer, threshold, grainSizeInUm, currentDataSet.SegmentationSettingsName);
            workflowService.StartWorkflow(segmentationWizard);
        }
    }
}
