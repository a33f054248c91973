/*
 * Runs BSE calibration as a one-step workflow. StartWorkflow makes the first of Steps current,
 * reports the change as a forward move and then initializes that step. MoveNext raises
 * WorkflowFinished, and MovePrevious is never offered.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Maps.Analytics.Plugin.Properties;
using Maps.Analytics.Plugin.Services;
using Maps.Analytics.Plugin.Services.NanominAppService;
using Maps.Plugins.Interfaces.Workflow;

namespace Maps.Analytics.Plugin.Controls.Workflow
{
    public class BseCalibrationWorkflow : IWorkflow
    {
        private static readonly Guid WorkflowId = new Guid("6AD71067-5A09-4E39-80C3-6EBDA05762B3");

        public event EventHandler<StepChangedEventArgs> CurrentStepChanged;
        public event EventHandler WorkflowFinished;

        public Guid Id => WorkflowId;
        public Guid PluginGuid => PluginIds.AnalyticsPlugin;
        public IEnumerable<IWorkflowStep> Steps { get; set; }
        public string Name => "BSE Calibration";
        public string Description => "<Description for BSE calibration here>";
        public IWorkflowStep CurrentStep { get; set; }
        /// <summary>
        /// Null when CurrentStep is some other IWorkflowStep type, which makes the InitializeStep
        /// call in StartWorkflow do nothing.
        /// </summary>
        private BseCalibrationWorkflowStep currentStep => CurrentStep as BseCalibrationWorkflowStep;

        public bool CanStartWorkflow => AnalyticsServices.Get<INanominAppService>().IsNanominInstalled;
        public string CantStartWorkflowReason
        {
            get
            {
                // Empty when the workflow can start, so callers always get a non-null reason.
                var reason = string.Empty;
                if (!CanStartWorkflow)
                {
                    reason = "Must be connected to the Nanomin Service to start workflow. Make sure it is running on the SPC.";
                }

                return reason;
            }
        }


        public void MoveNext()
        {
            // CheckForUnsavedChanges returns true, so each MoveNext finishes the workflow.
            if (CheckForUnsavedChanges())
            {
                OnWorkflowFinished();
            }
        }
        public bool NextStepAvailable() => true;

        public void MovePrevious()
        {
            // currently there are no intermediate steps/pages for this workflow so previous will never be available
        }
        public bool PreviousStepAvailable() => false;

        public void StartWorkflow()
        {
            // First throws on an empty sequence, so Steps must hold at least one step before this
            // runs.
            CurrentStep = Steps.First();
            OnCurrentStepChanged();

            // The change is announced before initialization, so CurrentStepChanged handlers see
            // the step before its Initialized handlers run.
            currentStep?.InitializeStep();
        }

        public void EndWorkflow(bool interupt)
        {
        }

        private bool CheckForUnsavedChanges()
        {
            return true;
        }

        private void OnWorkflowFinished()
        {
            WorkflowFinished?.Invoke(this, EventArgs.Empty);
        }

        private void OnCurrentStepChanged()
        {
            CurrentStepChanged?.Invoke(this, new StepChangedEventArgs(WorkflowStepDirection.Forward));
        }
    }
}
