/*
 * Drives the segmentation wizard: an ordered list of steps walked forward and back, plus the
 * particle-splitter settings, grain-segmentation settings, sample segmentor and image handler that
 * the steps share. One of the two setup calls must come first to bind a tile layer and choose the
 * mode. StartWorkflow then resizes the panel, initializes every step, resets the image handler and
 * makes the first step current. Every move goes through MakeCurrentStep, which lets the current
 * step veto leaving. Moving forward past the last non-skipped step finishes the workflow, writing
 * the BSE threshold back to the dataset and unbinding the tile layer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Maps.Analytics.Plugin.Controls.Workflow.SegmentationWizard.Common;
using Maps.Analytics.Plugin.Controls.Workflow.SegmentationWizard.Steps;
using Maps.Analytics.Plugin.Properties;
using Maps.Analytics.Plugin.Services.SegmentationSettingsFileHandlerService;
using Maps.Plugins.Interfaces;
using Maps.Plugins.Interfaces.Services;
using Maps.Plugins.Interfaces.Workflow;
using Maps.Plugins.Services;
using Maps.Plugins.Services.AnalyticsService;
using ImageProcessing.SampleSegmentation;

namespace Maps.Analytics.Plugin.Controls.Workflow.SegmentationWizard
{
    public class SegmentationWizardWorkflow : ISegmentationWizardWorkflow
    {
        private readonly ISegmentationSettingsFileHandlerService segmentationSettingsFileHandlerService;
        private readonly SegmentationWizardImageHandler imageHandler;
        private static readonly Guid WorkflowId = new Guid("E2D00B31-4C07-4089-910F-78B84FCDA0AA");
        private readonly IWorkflowService workflowService;
        /// <summary>
        /// Set only by the setup methods and cleared on finish; StartWorkflow throws while it is
        /// null, so each run needs a fresh setup call.
        /// </summary>
        private ITileLayer associatedTileLayer;

        public Guid Id => WorkflowId;
        public Guid PluginGuid => PluginIds.AnalyticsPlugin;
        public bool CanStartWorkflow => true;
        public string CantStartWorkflowReason => string.Empty;
        /// <summary>
        /// Assigned from outside, and its order matters because navigation works by list position.
        /// Every entry must be a SegmentationWizardStepBase, or the cast in InitializeSteps throws
        /// InvalidCastException.
        /// </summary>
        public IEnumerable<IWorkflowStep> Steps { get; set; }
        public string Name => "Segmentation Wizard";
        public string Description => "A workflow that helps tweak, check and save segmentation settings for mineralogy acquisitions before running a job.";
        public IWorkflowStep CurrentStep { get; set; }
        public event EventHandler<StepChangedEventArgs> CurrentStepChanged;
        public event EventHandler WorkflowFinished;
        public ISampleSegmentor SampleSegmentor { get; }
        public ParticleSplitterSettings ParticleSplitSettings { get; set; }
        public GrainSegmentationSettings GrainSegmentationSettings { get; set; }
        public SegmentationWizardMode Mode { get; private set; }
        public ITileLayer AssociatedTileLayer => associatedTileLayer;
        public ISegmentationWizardImageHandler ImageHandler => imageHandler;

        public SegmentationWizardWorkflow(IWorkflowService workflowService,
            ISegmentationSettingsFileHandlerService segmentationSettingsFileHandlerService, IDispatcherService dispatcherService)
        {
            this.workflowService = workflowService;
            this.segmentationSettingsFileHandlerService = segmentationSettingsFileHandlerService;
            ParticleSplitSettings = new ParticleSplitterSettings();
            GrainSegmentationSettings = new GrainSegmentationSettings();
            SampleSegmentor = new SampleSegmentor();
            imageHandler = new SegmentationWizardImageHandler(dispatcherService);
            ParticleSplitSettings = new ParticleSplitterSettings();
            GrainSegmentationSettings = new GrainSegmentationSettings();
        }

        /// <summary>
        /// Moves to the next step whose SkipStep is false. When none remains, because the current
        /// step is last or all later steps skip, it finishes the workflow instead.
        /// </summary>
        public void MoveNext()
        {
            var nextStep = GetNextAvailableStep();

            if (nextStep != null)
            {
                MakeCurrentStep(nextStep, WorkflowStepDirection.Forward);
            }
            else
            {
                OnWorkflowFinished();
            }
        }

        /// <summary>
        /// Depends only on the current step reporting IsCompleted, not on whether a non-skipped
        /// step follows; MoveNext then either advances or finishes.
        /// </summary>
        public bool NextStepAvailable()
        {
            return CurrentStep != null && CurrentStep.IsCompleted;
        }

        public void MovePrevious()
        {
            var prevStep = GetPreviousAvailableStep();
            if (prevStep != null)
            {
                MakeCurrentStep(prevStep, WorkflowStepDirection.Back);
            }
        }
        /// <summary>
        /// Based on position alone: true whenever the current step is past index 0. IndexOf returns
        /// -1 when CurrentStep is null or not in the list, giving false.
        /// </summary>
        public bool PreviousStepAvailable()
        {
            return Steps.Count() > 0 && Steps.ToList().IndexOf(CurrentStep) > 0;
        }

        public void StartWorkflow()
        {
            // An empty step list returns before the tile-layer check, so nothing happens and no
            // exception is thrown.
            if (Steps.Count() == 0)
            {
                return;
            }

            if (associatedTileLayer == null)
            {
                throw new InvalidOperationException("Must have associated tile layer set. Use one of the main setup calls prior to starting this workflow.");
            }

            workflowService.ChangePanelSize(RequestedWorkflowPanelSize.ExtraLargePanel);
            InitializeSteps();
            imageHandler.Reset();
            var stepList = Steps.ToList();
            var firstStep = Steps.First();
            // Direction None marks the initial entry. If a step is already current, it can still
            // refuse through RequestLeaveStep, and then the first step is not entered.
            MakeCurrentStep(firstStep, WorkflowStepDirection.None);
            // Runs after the first step is made current and unlocks every step that reports
            // IsCompleted once initialization has run.
            for (var i = 0; i < stepList.Count; i++)
            {
                if (stepList[i].IsCompleted)
                {
                    stepList[i].IsLocked = false;
                }
            }
        }

        public void EndWorkflow(bool interupt)
        {
        }

        public void SetupForFullWorkflow(ITileLayer tileLayer, short currentBackgroundThreshold, double minimumFeatureSizeInMicrons, string currentSegmentationSettingsName)
        {
            associatedTileLayer = tileLayer;
            
            // Grid acquisitions get Grid mode. Any other AcquisitionMode value, including one that
            // differs only in case, falls to Centroid.
            bool isGridAcquisition = tileLayer.GetAnalyticsDataset().DatasetParameters.AcquisitionMode.Value == "Grid";
            Mode = isGridAcquisition ? SegmentationWizardMode.Grid : SegmentationWizardMode.Centroid;

            // Replaces both settings objects with the ones stored under the given name, then
            // overwrites their threshold and minimum size with the passed values, so the caller's
            // values win over the stored ones.
            var storedSettings = segmentationSettingsFileHandlerService.GetSettings(currentSegmentationSettingsName);
            this.ParticleSplitSettings = storedSettings.ParticleSplitterSettings;
            this.GrainSegmentationSettings = storedSettings.GrainSegmentationSettings;
            
            ParticleSplitSettings.BackgroundThreshold = currentBackgroundThreshold;
            GrainSegmentationSettings.BackgroundThreshold = currentBackgroundThreshold;
            ParticleSplitSettings.MinimumParticleSizeInMicrons = minimumFeatureSizeInMicrons;
            GrainSegmentationSettings.MinimumGrainSizeInMicrons = minimumFeatureSizeInMicrons;
        }

        public void SetupForOnlyBseThreshold(ITileLayer tileLayer, short startingBseThresholdValue)
        {
            associatedTileLayer = tileLayer;
            // Unlike the full setup, this keeps the existing settings objects and changes only
            // their background threshold.
            Mode = SegmentationWizardMode.BseThresholdOnly;
            
            GrainSegmentationSettings.BackgroundThreshold = startingBseThresholdValue;
            ParticleSplitSettings.BackgroundThreshold = startingBseThresholdValue;
        }

        private IWorkflowStep GetPreviousAvailableStep()
        {
            // Walks back from the current position to the nearest step whose SkipStep is false. If
            // every earlier step skips, the loop ends at index 0 and returns that step anyway.
            // When the current index is 0 or -1, it returns null and MovePrevious does nothing.
            IWorkflowStep targetStep = null;
            var stepList = Steps.ToList();
            var currentIndex = stepList.IndexOf(CurrentStep);
            if (currentIndex > 0)
            {
                for (var i = currentIndex - 1; i >= 0; i--)
                {
                    targetStep = stepList[i];
                    if (!targetStep.SkipStep)
                    {
                        break;
                    }
                }
            }

            return targetStep;
        }

        private void OnWorkflowFinished()
        {
            var analyticsDataset = AssociatedTileLayer.GetAnalyticsDataset();
            // Stores the 0–255 background threshold as a 0–1 fraction, e.g. 128 / 255.0 ≈ 0.502;
            // the particle-splitter copy is the one written.
            analyticsDataset.DatasetParameters.BseThreshold.Value = ParticleSplitSettings.BackgroundThreshold / 255.0;
            // Cleared before WorkflowFinished is raised, so handlers already see
            // AssociatedTileLayer as null.
            associatedTileLayer = null;
            WorkflowFinished?.Invoke(this, EventArgs.Empty);
        }

        private void MakeCurrentStep(IWorkflowStep targetStep, WorkflowStepDirection direction)
        {
            // With no current step, as on the first start, there is no step to ask, so the move
            // proceeds.
            var canLeaveCurrentStep = true;
            if (CurrentStep != null)
            {
                canLeaveCurrentStep = CurrentStep.RequestLeaveStep(direction);
            }

            // If the current step refuses, nothing changes and CurrentStepChanged is not raised.
            if (canLeaveCurrentStep)
            {
                // The target is unlocked before it becomes current and before listeners are
                // notified.
                targetStep.IsLocked = false;
                CurrentStep = targetStep;
                OnCurrentStepChanged(direction);
            }
        }

        private void OnCurrentStepChanged(WorkflowStepDirection direction)
        {
            CurrentStepChanged?.Invoke(this, new StepChangedEventArgs(direction));
        }

        private IWorkflowStep GetNextAvailableStep()
        {
            var stepList = Steps.ToList();
            var currentIndex = stepList.IndexOf(CurrentStep);
            // IndexOf gives -1 when CurrentStep is null or not listed, so the search then starts
            // at index 0.
            if (currentIndex < stepList.Count)
            {
                for (var i = currentIndex + 1; i < stepList.Count; i++)
                {
                    var step = stepList[i];
                    if (!step.SkipStep)
                    {
                        return step;
                    }
                }
            }

            return null;
        }
        private void InitializeSteps()
        {
            // Calls each step's base-class Initialize in list order, every time the workflow
            // starts.
            foreach (var step in Steps)
            {
                ((SegmentationWizardStepBase) step).Initialize();
            }
        }
    }
}
