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
    /// View model for the grain split step. Every tuning value is stored on the step rather than
    /// here, so a reset or reload of the step shows up once UpdateUIFromModel raises change
    /// notifications.
    /// </summary>
    public class GrainSplitStepViewModel : UIActionViewModelBase
    {
        private readonly GrainSplitStep step;
        private bool showGrainsImage;
        private AdjustmentMode selectedMode;
        private bool isSplitting;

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
        /// Gets or sets the image intensity scale per atomic number per micron.
        /// </summary>
        /// <value>
        /// The image intensity scale per atomic number per micron.
        /// </value>
        public double ImageIntensityScalePerAtomicNumberPerMicron
        {
            // Reads straight through to the step, so the view only refreshes when
            // UpdateUIFromModel or the setter raises PropertyChanged.
            get => step.ImageIntensityScalePerAtomicNumberPerMicron;
            set
            {
                step.ImageIntensityScalePerAtomicNumberPerMicron = value;
                OnPropertyChanged();
            }
        }
        
        /// <summary>
        /// Gets or sets a value indicating whether [apply median blur to image before segmentation].
        /// </summary>
        /// <value>
        /// <c>true</c> if [apply median blur to image before segmentation]; otherwise, <c>false</c>.
        /// </value>
        public bool ApplyMedianBlurToImageBeforeSegmentation
        {
            get => step.ApplyMedianBlurToImageBeforeSegmentation;
            set
            {
                step.ApplyMedianBlurToImageBeforeSegmentation = value;
                OnPropertyChanged();
            }
        }
        
        /// <summary>
        /// Gets or sets a value indicating whether [non local means parameters enabled].
        /// </summary>
        /// <value>
        /// <c>true</c> if [non local means parameters enabled]; otherwise, <c>false</c>.
        /// </value>
        public bool NonLocalMeansParametersEnabled
        {
            get => step.NonLocalMeansParametersEnabled;
            set
            {
                step.NonLocalMeansParametersEnabled = value;
                OnPropertyChanged();
            }
        }
        
        /// <summary>
        /// Gets or sets the kmeans average microns per cluster.
        /// </summary>
        /// <value>
        /// The kmeans average microns per cluster.
        /// </value>
        public double KmeansAverageMicronsPerCluster
        {
            get => step.KmeansAverageMicronsPerCluster;
            set
            {
                step.KmeansAverageMicronsPerCluster = value;
                OnPropertyChanged();
            }
        }
        
        /// <summary>
        /// Gets or sets the minimum grain area in square microns for pixel outlier rejection.
        /// </summary>
        /// <value>
        /// The minimum grain area in square microns for pixel outlier rejection.
        /// </value>
        public double MinimumGrainAreaUm2ForPixelOutlierRejection
        {
            get => step.MinimumGrainAreaUm2ForPixelOutlierRejection;
            set
            {
                step.MinimumGrainAreaUm2ForPixelOutlierRejection = value;
                OnPropertyChanged();
            }
        }
        
        /// <summary>
        /// Gets or sets the standard deviations to reject.
        /// </summary>
        /// <value>
        /// The standard deviations to reject.
        /// </value>
        public double StandardDeviationsToReject
        {
            get => step.StandardDeviationsToReject;
            set
            {
                step.StandardDeviationsToReject = value;
                OnPropertyChanged();
            }
        }
        
        /// <summary>
        /// Gets or sets the size of the fallback grid in micrometers.
        /// </summary>
        /// <value>
        /// The size of the fallback grid in micrometers.
        /// </value>
        public double FallbackGridSizeUm
        {
            get => step.FallbackGridSizeUm;
            set
            {
                step.FallbackGridSizeUm = value;
                OnPropertyChanged();
            }
        }
        
        /// <summary>
        /// Gets or sets a value indicating whether [use pixel coordinates].
        /// </summary>
        /// <value>
        /// <c>true</c> if [use pixel coordinates]; otherwise, <c>false</c>.
        /// </value>
        public bool UsePixelCoordinates
        {
            get => step.UsePixelCoordinates;
            set
            {
                step.UsePixelCoordinates = value;
                OnPropertyChanged();
            }
        }
        
        /// <summary>
        /// Gets or sets a value indicating whether [show grains image].
        /// </summary>
        /// <value>
        /// <c>true</c> if [show grains image]; otherwise, <c>false</c>.
        /// </value>
        public bool ShowGrainsImage
        {
            get => showGrainsImage;
            set
            {
                showGrainsImage = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets the BSE image.
        /// </summary>
        /// <value>
        /// The BSE image.
        /// </value>
        public System.Windows.Media.ImageSource BseImage => step.BseImage;

        /// <summary>
        /// Gets the grains image.
        /// </summary>
        /// <value>
        /// The grains image.
        /// </value>
        public System.Windows.Media.ImageSource GrainsImage => step.GrainsImage;
        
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
        /// Gets or sets a value indicating whether this instance is splitting.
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
        /// Initializes a new instance of the <see cref="GrainSplitStepViewModel"/> class.
        /// </summary>
        /// <param name="grainSplitStep">The grain split step.</param>
        /// <param name="dialogService">The dialog service.</param>
        /// <param name="dispatcherService">The dispatcher service.</param>
        public GrainSplitStepViewModel(GrainSplitStep grainSplitStep, IDialogService dialogService, IDispatcherService dispatcherService)
            : base(dialogService, dispatcherService)
        {
            step = grainSplitStep;
            // These handlers are removed in OnDispose; if a subscription is added here without a
            // matching removal, the step keeps this view model alive.
            step.InitializationRequested += Step_InitializationRequested;
            step.StepStarted += UpdateUIFromModel;
            step.UIUpdateRequested += UpdateUIFromModel;
            // The command stays disabled while a split runs, so a second split cannot start
            // against the same step.
            RunSplitCommand = new MapsAsyncCommand(_ => SplitGrains(), () => !IsSplitting);
            // Set after RunSplitCommand exists, since the SelectedMode setter raises notifications
            // that bindings may answer by querying commands.
            SelectedMode = AdjustmentMode.Simple;
            // Created after SelectedMode is set, so nothing in the SelectedMode setter may touch
            // ShowHideResultsCommand or it will see null. The toggle is only enabled once a grains
            // image exists.
            ShowHideResultsCommand = new MapsCommand(_ => ShowGrainsImage = !showGrainsImage, () => GrainsImage != null);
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
        /// Raises change notifications for every property that reads through to the step, so
        /// bindings pick up values the step changed itself. Strength is left out here and refreshed
        /// by the SelectedMode setter instead.
        /// </summary>
        private void UpdateUIFromModel()
        {
            OnPropertyChanged(nameof(BseImage));
            OnPropertyChanged(nameof(GrainsImage));
            OnPropertyChanged(nameof(ImageIntensityScalePerAtomicNumberPerMicron));
            OnPropertyChanged(nameof(ApplyMedianBlurToImageBeforeSegmentation));
            OnPropertyChanged(nameof(NonLocalMeansParametersEnabled));
            OnPropertyChanged(nameof(KmeansAverageMicronsPerCluster));
            OnPropertyChanged(nameof(MinimumGrainAreaUm2ForPixelOutlierRejection));
            OnPropertyChanged(nameof(StandardDeviationsToReject));
            OnPropertyChanged(nameof(FallbackGridSizeUm));
            OnPropertyChanged(nameof(UsePixelCoordinates));
        }

        /// <summary>
        /// A reset hides the previous result and clears a busy flag left over from an earlier run.
        /// </summary>
        private void Step_InitializationRequested()
        {
            ShowGrainsImage = false;
            IsSplitting = false;
        }

        /// <summary>
        /// Runs through the async command, so the step work happens off the UI thread and every
        /// bound property is changed through CallOnUIThread.
        /// </summary>
        private void SplitGrains()
        {
            try
            {
                using (var dialog =
                    dialogService.ShowWaitingDialog("Splitting grains. Please Wait...", "Splitting grains"))
                {
                    // Lets the user cancel. The dialog's token goes to the step, which signals
                    // cancellation by throwing OperationCanceledException.
                    dialog.IsCancelVisible = true;

                    CallOnUIThread(() =>
                    {
                        IsSplitting = true;
                        RunSplitCommand.RaiseCanExecuteChanged();
                    });

                    // Reached only after IsSplitting is set, so the command is disabled for the
                    // whole run.
                    step.SplitGrains(dialog.CancellationToken);

                    // The result is shown only when the split finishes without throwing; after a
                    // cancel or error the previous visibility is kept.
                    CallOnUIThread(() => ShowGrainsImage = true);
                }
            }
            catch (OperationCanceledException)
            {
                Log.Info("User canceled grains splitting.");
            }
            catch (Exception e)
            {
                dialogService.ShowUnexpectedError("Something went wrong when trying to find grains.", e);
            }
            finally
            {
                // Runs on every path, including cancel and error, so the command always becomes
                // enabled again and the show/hide toggle re-checks whether a grains image now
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
