using System;
using System.Collections.Generic;
using System.Linq;
using Maps.Analytics.Plugin.Controls.Workflow.SegmentationWizard.Common;
using Maps.Analytics.Plugin.Controls.Workflow.SegmentationWizard.Steps;
using Maps.Plugins.Interfaces;
using Maps.Plugins.Interfaces.Services;
using Maps.Plugins.Interfaces.Services.DialogFactoryService;
using Maps.Plugins.Interfaces.Services.DialogFactoryService.Dialogs.ProgressDialog;
using Maps.Plugins.Interfaces.Services.DialogFactoryService.Dialogs.ProgressDialog.Contents;
using Maps.Plugins.Interfaces.Services.DialogService;
using Maps.Plugins.Services;
using Maps.Plugins.ViewModels;

namespace Maps.Analytics.Plugin.Controls.Workflow.SegmentationWizard.ViewModels
{
    /// <summary>
    /// View model for the particle split step. It mirrors the grain split view model, except that
    /// the IsSplitting setter itself refreshes the run command.
    /// </summary>
    public class ParticleSplitStepViewModel : UIActionViewModelBase
    {
        private readonly ParticleSplitStep step;

        private bool showParticlesImage;
        private bool isSplitting;
        private AdjustmentMode selectedMode;
        
        /// <summary>
        /// Gets the run split command.
        /// </summary>
        /// <value>
        /// The run split command.
        /// </value>
        public IMapsAsyncCommand RunSplitCommand { get; }

        /// <summary>
        /// Gets the show hide results command.
        /// </summary>
        /// <value>
        /// The show hide results command.
        /// </value>
        public IMapsCommand ShowHideResultsCommand { get; }

        /// <summary>
        /// Gets or sets a value indicating whether [show particles image].
        /// </summary>
        /// <value>
        /// <c>true</c> if [show particles image]; otherwise, <c>false</c>.
        /// </value>
        public bool ShowParticlesImage
        {
            get => showParticlesImage;
            set
            {
                showParticlesImage = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is splitting.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is splitting; otherwise, <c>false</c>.
        /// </value>
        public bool IsSplitting
        {
            get => isSplitting;
            set
            {
                isSplitting = value;
                OnPropertyChanged();
                // RunSplitCommand is assigned in the constructor before anything sets IsSplitting,
                // so it is never null here.
                RunSplitCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is simple mode selected.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is simple mode selected; otherwise, <c>false</c>.
        /// </value>
        public bool IsSimpleModeSelected => SelectedMode == AdjustmentMode.Simple;
        
        /// <summary>
        /// Gets or sets the selected mode.
        /// </summary>
        /// <value>
        /// The selected mode.
        /// </value>
        public AdjustmentMode SelectedMode
        {
            get => selectedMode;
            set
            {
                selectedMode = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(IsSimpleModeSelected));
                // Strength is reassigned from the step so its change notification fires when the
                // mode switches; the stored value itself is unchanged.
                Strength = step.Strength;
                // Switching modes refreshes every tuning value because the simple and advanced
                // views bind to different properties of the same step.
                UpdateUIFromModel();
            }
        }
        
        /// <summary>
        /// Gets the adjustment modes.
        /// </summary>
        /// <value>
        /// The adjustment modes.
        /// </value>
        public IEnumerable<AdjustmentMode> AdjustmentModes => Enum.GetValues(typeof(AdjustmentMode)).Cast<AdjustmentMode>();

        /// <summary>
        /// Gets the BSE image.
        /// </summary>
        /// <value>
        /// The BSE image.
        /// </value>
        public System.Windows.Media.ImageSource BseImage => step.BseImage;

        /// <summary>
        /// Gets the particles image.
        /// </summary>
        /// <value>
        /// The particles image.
        /// </value>
        public System.Windows.Media.ImageSource ParticlesImage => step.ParticlesImage;


        /// <summary>
        /// Gets or sets the e deagg.
        /// </summary>
        /// <value>
        /// The e deagg.
        /// </value>
        public int EDeagg
        {
            get => step.EDeagg;
            set
            {
                step.EDeagg = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the t deagg.
        /// </summary>
        /// <value>
        /// The t deagg.
        /// </value>
        public int TDeagg
        {
            get => step.TDeagg;
            set
            {
                step.TDeagg = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the f deagg.
        /// </summary>
        /// <value>
        /// The f deagg.
        /// </value>
        public int FDeagg
        {
            get => step.FDeagg;
            set
            {
                step.FDeagg = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the e step size.
        /// </summary>
        /// <value>
        /// The e step size.
        /// </value>
        public int EStepSize
        {
            get => step.EStepSize;
            set
            {
                step.EStepSize = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the t step size.
        /// </summary>
        /// <value>
        /// The t step size.
        /// </value>
        public int TStepSize
        {
            get => step.TStepSize;
            set
            {
                step.TStepSize = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the f step size.
        /// </summary>
        /// <value>
        /// The f step size.
        /// </value>
        public int FStepSize
        {
            get => step.FStepSize;
            set
            {
                step.FStepSize = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the iterations.
        /// </summary>
        /// <value>
        /// The iterations.
        /// </value>
        public int Iterations
        {
            get => step.Iterations;
            set
            {
                step.Iterations = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the strength.
        /// </summary>
        /// <value>
        /// The strength.
        /// </value>
        public int Strength
        {
            get => step.Strength;
            set
            {
                step.Strength = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ParticleSplitStepViewModel" /> class.
        /// </summary>
        /// <param name="particleSplitStep">The particle split step.</param>
        /// <param name="dialogService">The dialog service.</param>
        /// <param name="dispatcherService">The dispatcher service.</param>
        public ParticleSplitStepViewModel(ParticleSplitStep particleSplitStep, IDialogService dialogService, IDispatcherService dispatcherService)
            : base(dialogService, dispatcherService)
        {
            step = particleSplitStep;
            // These handlers are removed in OnDispose; if a subscription is added here without a
            // matching removal, the step keeps this view model alive.
            step.InitializationRequested += Step_InitializationRequested;
            step.StepStarted += UpdateUIFromModel;
            step.UIUpdateRequested += UpdateUIFromModel;
            // The command stays disabled while a split runs, so a second split cannot start
            // against the same step.
            RunSplitCommand = new MapsAsyncCommand(_ => SplitParticles(), () => !IsSplitting);
            // Set after RunSplitCommand exists, since the SelectedMode setter raises notifications
            // that bindings may answer by querying commands.
            SelectedMode = AdjustmentMode.Simple;
            // Created after SelectedMode is set, so nothing in the SelectedMode setter may touch
            // ShowHideResultsCommand or it will see null.
            ShowHideResultsCommand = new MapsCommand(_ => ShowParticlesImage = !showParticlesImage, () => ParticlesImage != null);
        }

        /// <summary>
        /// Called when [dispose].
        /// </summary>
        /// <param name="disposing">if set to <c>true</c> [disposing].</param>
        protected override void OnDispose(bool disposing)
        {
            if (disposing)
            {
                step.InitializationRequested -= Step_InitializationRequested;
                step.StepStarted -= UpdateUIFromModel;
                step.UIUpdateRequested -= UpdateUIFromModel;
            }

            base.OnDispose(disposing);
        }

        /// <summary>
        /// A reset hides the previous result and clears a busy flag left over from an earlier run.
        /// </summary>
        private void Step_InitializationRequested()
        {
            ShowParticlesImage = false;
            IsSplitting = false;
        }

        /// <summary>
        /// Raises change notifications for every property that reads through to the step. Strength
        /// is left out here and refreshed by the SelectedMode setter instead.
        /// </summary>
        private void UpdateUIFromModel()
        {
            OnPropertyChanged(nameof(BseImage));
            OnPropertyChanged(nameof(ParticlesImage));
            OnPropertyChanged(nameof(EDeagg));
            OnPropertyChanged(nameof(TDeagg));
            OnPropertyChanged(nameof(FDeagg));
            OnPropertyChanged(nameof(EStepSize));
            OnPropertyChanged(nameof(TStepSize));
            OnPropertyChanged(nameof(FStepSize));
            OnPropertyChanged(nameof(Iterations));
        }

        /// <summary>
        /// Runs through the async command, so the step work happens off the UI thread and every
        /// bound property is changed through CallOnUIThread.
        /// </summary>
        private void SplitParticles()
        {
            try
            {
                using (var dialog = dialogService.ShowWaitingDialog("Splitting particles. Please Wait...", "Splitting particles"))
                {
                    dialog.IsCancelVisible = true;

                    CallOnUIThread(() =>
                    {
                        IsSplitting = true;
                        RunSplitCommand.RaiseCanExecuteChanged();
                    });

                    // Cancellation from the dialog arrives as OperationCanceledException and is
                    // handled by the first catch block.
                    step.SplitParticles(dialog.CancellationToken);
                    // The result is shown only when the split finishes without throwing.
                    CallOnUIThread(() => ShowParticlesImage = true);
                }
            }
            catch (OperationCanceledException)
            {
                Log.Info("User canceled particles splitting.");
            }
            catch (Exception e)
            {
                dialogService.ShowUnexpectedError("Something went wrong when trying to find particles.", e);
            }
            finally
            {
                // Runs on every path, including cancel and error, so the run command is always
                // re-enabled and the show/hide toggle re-checks whether a particles image now
                // exists.
                CallOnUIThread(() =>
                {
                    IsSplitting = false;
                    RunSplitCommand.RaiseCanExecuteChanged();
                    OnPropertyChanged(nameof(BseImage));
                    ShowHideResultsCommand.RaiseCanExecuteChanged();
                });
            }
        }
    }
}
