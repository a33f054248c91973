using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Maps.Plugins.Interfaces.Workflow;

namespace Maps.Analytics.Plugin.Controls.Workflow.SegmentationWizard.Steps
{
    /// <summary>
    /// Base class for wizard steps. It raises StepStarted when the workflow switches to this step,
    /// and UIUpdateRequested whenever the shared images change.
    /// </summary>
    public abstract class SegmentationWizardStepBase : IWorkflowStep
    {
        protected ISegmentationWizardWorkflow workflow;

        private bool isCompleted;
        private bool isLocked;
        private bool stepIsBusy;

        /// <summary>
        /// Gets a value indicating whether [skip step].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [skip step]; otherwise, <c>false</c>.
        /// </value>
        public abstract bool SkipStep { get; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is completed.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is completed; otherwise, <c>false</c>.
        /// </value>
        public bool IsCompleted
        {
            get => isCompleted;
            set
            {
                isCompleted = value;
                // Raised on every assignment, even when the value is unchanged.
                CompletedChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Occurs when [completed changed].
        /// </summary>
        public event EventHandler CompletedChanged;

        /// <summary>
        /// Gets or sets a value indicating whether this instance is locked.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is locked; otherwise, <c>false</c>.
        /// </value>
        public bool IsLocked
        {
            get => isLocked;
            set
            {
                isLocked = value;
                LockedChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Occurs when [locked changed].
        /// </summary>
        public event EventHandler LockedChanged;

        /// <summary>
        /// Occurs when [step is busy changed].
        /// </summary>
        public event EventHandler StepIsBusyChanged;

        /// <summary>
        /// Gets a value indicating whether [step is busy].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [step is busy]; otherwise, <c>false</c>.
        /// </value>
        public bool StepIsBusy
        {
            get => stepIsBusy;
            protected set
            {
                stepIsBusy = value;
                StepIsBusyChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public string Name { get; protected set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="SegmentationWizardStepBase" /> class.
        /// </summary>
        /// <param name="stepName">Name of the step.</param>
        /// <param name="segmentationWizardWorkflow">The segmentation wizard workflow.</param>
        protected SegmentationWizardStepBase(string stepName, ISegmentationWizardWorkflow segmentationWizardWorkflow)
        {
            Name = stepName;
            workflow = segmentationWizardWorkflow;
            // These subscriptions are never removed, so the workflow and image handler keep each
            // step alive.
            segmentationWizardWorkflow.CurrentStepChanged +=
                SegmentationWizardWorkflow_CurrentStepChanged;

            segmentationWizardWorkflow.ImageHandler.ImagesUpdated += () => UIUpdateRequested?.Invoke();
        }

        private void SegmentationWizardWorkflow_CurrentStepChanged(object sender,
            StepChangedEventArgs e)
        {
            // Every step receives every step change; only the step that became current raises
            // StepStarted.
            if (workflow.CurrentStep == this)
            {
                StepStarted?.Invoke();
            }
        }

        /// <summary>
        /// Occurs when [initialization requested].
        /// </summary>
        public event Action InitializationRequested;
        
        /// <summary>
        /// Occurs when [step started].
        /// </summary>
        public event Action StepStarted;
        
        /// <summary>
        /// Occurs when [UI update requested].
        /// </summary>
        public event Action UIUpdateRequested;

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        public virtual void Initialize()
        {
            InitializationRequested?.Invoke();
        }
        
        /// <summary>
        /// Requests to leave step.
        /// </summary>
        /// <param name="direction">The direction.</param>
        /// <returns></returns>
        public bool RequestLeaveStep(WorkflowStepDirection direction)
        {
            // A step cannot be left in either direction while it is busy.
            return !StepIsBusy;
        }

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Called when [property changed].
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Sets the field.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="field">The field.</param>
        /// <param name="value">The value.</param>
        /// <param name="propertyName">Name of the property.</param>
        /// <returns></returns>
        protected bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            // Returns false and raises no notification when the value is unchanged.
            if (EqualityComparer<T>.Default.Equals(field, value))
                return false;
            field = value;
            this.OnPropertyChanged(propertyName);
            return true;
        }
    }
}
