/*
 * Presents the BSE threshold step to the UI: it shows the step's BSE image and threshold mask,
 * exposes the step's 0–255 threshold as a percentage, and keeps a histogram whose lower gray limit
 * edits that threshold. Step events are relayed as property-change and can-execute notifications,
 * mostly through the dispatcher. Acquiring a snapshot sets IsAcquiring, asks the step for a tile
 * image, and rebuilds the histogram from the new image when one arrives. Disposal unhooks every
 * subscription made in the constructor.
 */
using Maps.Analytics.Plugin.Controls.Workflow.SegmentationWizard.Steps;
using Maps.Plugins.Interfaces;
using Maps.Plugins.Interfaces.Services;
using Maps.Plugins.Interfaces.Services.DialogService;
using Maps.Plugins.ViewModels;
using System;
using System.Windows.Media.Imaging;
using Fei.Types;

namespace Maps.Analytics.Plugin.Controls.Workflow.SegmentationWizard.ViewModels
{
    public class BseThresholdStepViewModel : UIActionViewModelBase
    {
        private readonly BseThresholdStep step;
        private readonly IHistogramService histogramService;
        private bool isAcquiring;

        public Percentage ThresholdPercentage
        {
            // Percentage of the full scale 255, e.g. threshold 127 gives about 49.8%. The setter
            // truncates: 50% becomes 127.5 and then 127, so a round trip can land slightly below
            // the value set.
            get => new Percentage(step.BseThreshold / 255.0 * 100.0);
            set
            {
                step.BseThreshold = (short)((value.RawValue / 100.0) * 255);
                OnPropertyChanged(nameof(ThresholdPercentage));
            }
        }

        public BitmapImage BseImage => step.BseImage;
        public WriteableBitmap ThresholdMaskImage => step.ThresholdMaskImage;
        public IMapsAsyncCommand DriveToTileSetCommand { get; }
        public IMapsAsyncCommand AcquireSnapshotCommand { get; }
        public HistogramViewModel ThresholdHistogramViewModel { get; }

        public BseThresholdStepViewModel(BseThresholdStep step, IHistogramService histogramService, IDialogService dialogService, IDispatcherService dispatcherService) : base(dialogService, dispatcherService)
        {
            this.step = step;
            this.histogramService = histogramService;
            this.step.InitializationRequested += Step_InitializationRequested;
            this.step.StepStarted += UpdateUIFromModel;
            this.step.UIUpdateRequested += UpdateUIFromModel;
            this.step.AcquisitionRequestFinished += AcquisitionRequestFinished;
            this.step.StepIsBusyChanged += StepIsBusyChanged;
            
            ThresholdHistogramViewModel = new HistogramViewModel();
            ThresholdHistogramViewModel.GrayMinChanged += BseThresholdChanged;
            ThresholdHistogramViewModel.MiddleHistogramPercentageVisible = false;

            // Both commands share one guard, which needs the microscope available and the step not
            // busy. StepIsBusyChanged and acquisition completion re-query it.
            DriveToTileSetCommand = new MapsAsyncCommand(DriveToTileSet, CanDriveToTileSetOrAcquire, nameof(DriveToTileSetCommand), false);
            AcquireSnapshotCommand = new MapsAsyncCommand(AcquireSnapshot, CanDriveToTileSetOrAcquire, nameof(AcquireSnapshotCommand), false);
        }

        /// <summary>
        /// Dispatched to the UI thread so the command guards are re-read there.
        /// </summary>
        private void StepIsBusyChanged(object sender, EventArgs e)
        {
            CallOnUIThread(() =>
            {
                AcquireSnapshotCommand.RaiseCanExecuteChanged();
                DriveToTileSetCommand.RaiseCanExecuteChanged();
            });
        }

        /// <summary>
        /// Unhooks exactly the handlers added in the constructor, so neither the step nor the
        /// histogram keeps references to this view model.
        /// </summary>
        protected override void OnDispose(bool disposing)
        {
            if (disposing)
            {
                ThresholdHistogramViewModel.GrayMinChanged -= BseThresholdChanged;
                ThresholdHistogramViewModel.Dispose();
                this.step.InitializationRequested -= Step_InitializationRequested;
                this.step.StepStarted -= UpdateUIFromModel;
                this.step.UIUpdateRequested -= UpdateUIFromModel;
                this.step.AcquisitionRequestFinished -= AcquisitionRequestFinished;
                this.step.StepIsBusyChanged -= StepIsBusyChanged;
            }

            base.OnDispose(disposing);
        }

        private void DriveToTileSet()
        {
            step.DriveToTileSet();
        }

        public bool IsAcquiring
        {
            get => isAcquiring;
            set
            {
                isAcquiring = value;
                OnPropertyChanged(nameof(IsAcquiring));
            }
        }

        private bool CanDriveToTileSetOrAcquire()
        {
            return step.MicroscopeAvailable && !step.StepIsBusy;
        }

        private void AcquireSnapshot()
        {
            // IsAcquiring is set before the request. AcquisitionRequestFinished clears it whether
            // or not an image arrived.
            CallOnUIThread(() => { IsAcquiring = true; });
            step.AcquireTileImage();
        }

        private void AcquisitionRequestFinished(bool imageWasAcquired)
        {
            CallOnUIThread(() =>
            {
                if (imageWasAcquired)
                {
                    var newHistogram = histogramService.CreateHistogram(BseImage);
                    // Detached while the histogram is replaced, so any GrayMinChanged raised by
                    // UpdateHistogram does not write back into the step's threshold. GrayMin is
                    // then set from the current threshold, e.g. 25% gives 63.75.
                    ThresholdHistogramViewModel.GrayMinChanged -= BseThresholdChanged;
                    ThresholdHistogramViewModel.UpdateHistogram(newHistogram);
                    ThresholdHistogramViewModel.GrayMinChanged += BseThresholdChanged;

                    ThresholdHistogramViewModel.GrayMin = (ThresholdPercentage.RawValue / 100) * 255;
                }

                IsAcquiring = false;
                DriveToTileSetCommand.RaiseCanExecuteChanged();
                AcquireSnapshotCommand.RaiseCanExecuteChanged();
            });
        }

        /// <summary>
        /// Raises notifications on the calling thread. StepStarted and UIUpdateRequested call it
        /// directly, while initialization calls it through the dispatcher.
        /// </summary>
        private void UpdateUIFromModel()
        {
            OnPropertyChanged(nameof(BseImage));
            OnPropertyChanged(nameof(ThresholdMaskImage));
            OnPropertyChanged(nameof(ThresholdPercentage));
        }
        private void Step_InitializationRequested()
        {
            CallOnUIThread(() =>
            {
                DriveToTileSetCommand.RaiseCanExecuteChanged();
                UpdateUIFromModel();
                // Clears the histogram, which is rebuilt only after the next successful
                // acquisition.
                ThresholdHistogramViewModel.Histogram = default;
            });
        }

        private void BseThresholdChanged(object sender, EventArgs e)
        {
            // Turns the histogram position into a fraction of its range and back into the
            // threshold, e.g. GrayMin 64 of RangeMax 256 gives 25%, then (short)63.75 = 63.
            var percentage = ThresholdHistogramViewModel.GrayMin /
                             ThresholdHistogramViewModel.RangeMax;
            ThresholdPercentage = new Percentage(percentage * 100.0);
        }
    }
}
