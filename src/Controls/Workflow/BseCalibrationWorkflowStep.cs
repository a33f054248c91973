/*
 * Workflow step with no work of its own: it starts out completed, never asks to be skipped, and
 * always lets the workflow leave it in either direction. Setting IsCompleted or IsLocked raises
 * the matching change event on every assignment, even when the value is unchanged, and
 * InitializeStep only raises Initialized.
 */
using System;
using Maps.Plugins.Interfaces.Workflow;

namespace Maps.Analytics.Plugin.Controls.Workflow
{
    public class BseCalibrationWorkflowStep : IWorkflowStep
    {
        /// <summary>
        /// Starts true, so a host that checks IsCompleted can move past this step right away.
        /// </summary>
        private bool isCompleted = true;
        private bool isLocked;

        public bool IsCompleted
        {
            get => isCompleted;
            set
            {
                isCompleted = value;
                OnCompletedChanged();
            }
        }

        public bool IsLocked
        {
            get => isLocked;
            set
            {
                isLocked = value;
                OnLockedChanged();
            }
        }

        public string Name => "Create Calibration";
        public bool SkipStep => false;
        public event EventHandler CompletedChanged;
        public event EventHandler LockedChanged;

        public bool RequestLeaveStep(WorkflowStepDirection direction)
        {
            return true;
        }

        public event EventHandler Initialized;

        public void InitializeStep()
        {
            Initialized?.Invoke(this, EventArgs.Empty);
        }

        private void OnCompletedChanged()
        {
            CompletedChanged?.Invoke(this, EventArgs.Empty);
        }

        private void OnLockedChanged()
        {
            LockedChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
