/*
 * The view model behind the BSE threshold adjustment dialog grabs a snapshot from the microscope,
 * reduces it to 8 bit and shows it, optionally with a calibrated copy, in an adjustable image
 * viewer. The viewer's histogram GrayMin and the ThresholdPercentage property are kept in step:
 * slider moves rewrite the percentage, and the first acquired image seeds the slider from the
 * stored percentage. Both commands run asynchronously off the UI thread. Image work that touches
 * the viewer is marshalled back through the dispatcher service. BseImageAdjustmentWindowViewModel
 * wraps the view model in a non-modal OK/Cancel message dialog.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Fei.Types;
using Maps.Analytics.Plugin.Services;
using Maps.Analytics.Plugin.Services.BseCalibrationService;
using Maps.Analytics.Plugin.Services.ConfigurationService;
using Maps.Common.Extensions;
using Maps.Common.Services;
using Maps.Plugins.Interfaces;
using Maps.Plugins.Interfaces.Services;
using Maps.Plugins.Interfaces.Services.DialogFactoryService.Dialogs.MessageDialog;
using Maps.Plugins.Interfaces.Services.DialogService;
using Maps.Plugins.Interfaces.Services.ViewLookupService;
using Maps.Plugins.Services;
using Maps.Plugins.ViewModels;
using Maps.Plugins.Views.Services.DialogFactoryService.Dialogs.MessageDialog;
using OpenCvSharp;
using OpenCvSharp.Extensions;

namespace Maps.Analytics.Plugin.Controls.SetupTab.DatasetParameters.BseImageParameter
{
    public class BseImageAdjustmentViewModel : ViewModelBase
    {
        /// <summary>
        /// Runs once per type before first use and registers the factory that builds the view for
        /// this view model type.
        /// </summary>
        static BseImageAdjustmentViewModel()
        {
            MapsServices.GetService<IViewLookupService>().RegisterView<BseImageAdjustmentViewModel>(() => new BseImageAdjustmentView());
        }

        /// <summary>
        /// Every service property resolves through AnalyticsServices on each access rather than
        /// being cached, so lookups follow whatever location provider is current.
        /// </summary>
        private IMicroscopeManager CurrentMicroscopeManager => AnalyticsServices.Get<IMicroscopeManager>();
        private ISelectionService SelectionService => AnalyticsServices.Get<ISelectionService>();
        private IDialogService DialogService => AnalyticsServices.Get<IDialogService>();
        private IDispatcherService DispatcherService => AnalyticsServices.Get<IDispatcherService>();
        private IBseCalibrationService BseCalibrationService => AnalyticsServices.Get<IBseCalibrationService>();
        private IConfigurationService configurationService => AnalyticsServices.Get<IConfigurationService>();
        /// <summary>
        /// True while an acquisition is running. CanAcquireNewImage reads it, so a second acquire
        /// cannot start before the first finishes.
        /// </summary>
        bool acquiring = false;
        Percentage thresholdPercentage;
        public Percentage ThresholdPercentage
        {
            get => thresholdPercentage;
            set { thresholdPercentage = value; OnPropertyChanged(nameof(ThresholdPercentage)); }
        }
        public Command AcquireNewImageCommand { get; }
        public Command DriveToTileSetCommand { get; }
        public AdjustableSingleImageViewModel AdjustableSingleImageViewModel { get; }

        public BseImageAdjustmentViewModel(Percentage startingPercentage)
        {
            // The percentage is stored before the image viewer exists. It is only pushed to the
            // slider once the first image has been acquired.
            ThresholdPercentage = startingPercentage;

            AdjustableSingleImageViewModel = new AdjustableSingleImageViewModel();
            // This subscription makes user edits to the histogram's lower gray bound flow back
            // into ThresholdPercentage.
            AdjustableSingleImageViewModel.ThresholdHistogramViewModel.GrayMinChanged += AdjustThresholdPercentage;

            AcquireNewImageCommand = Command.CreateCommand(
                "AcquireNewImageCommand",
                p => AcquireNewImage(),
                a => CanAcquireNewImage());
            AcquireNewImageCommand.IsAsynchronous = true;
            // Execution happens on a background thread, which is why AcquireNewImage marshals its
            // image handling through DispatcherService.
            AcquireNewImageCommand.IsExecutedOnUiThread = false;
            DriveToTileSetCommand = Command.CreateCommand(
                "DriveToTileSetCommand",
                p => DriveToTileSet(),
                a => CanDriveToTileSet());
            DriveToTileSetCommand.IsAsynchronous = true;
            DriveToTileSetCommand.IsExecutedOnUiThread = false;
        }

        private void AdjustThresholdPercentage(object sender, EventArgs e)
        {
            // This is the inverse of the mapping in AcquireNewImage. GrayMin as a fraction of
            // RangeMax becomes a percentage.
            var newValue = AdjustableSingleImageViewModel.ThresholdHistogramViewModel.GrayMin / AdjustableSingleImageViewModel.ThresholdHistogramViewModel.RangeMax;
            this.ThresholdPercentage = new Percentage(newValue * 100);
        }

        private void AcquireNewImage()
        {
            string snapshot;
            bool initialSetupForThresholdSliderNeeded;
            Percentage previousPercentage;
            try
            {
                using (DialogService.ShowWaitingDialog("Acquiring new image. Please wait...", "Acquiring new image"))
                {
                    // The flag is set and CanExecute re-queried before the grab, so the command is
                    // disabled for the whole acquisition.
                    acquiring = true;
                    AcquireNewImageCommand.RaiseCanExecuteChanged();

                    previousPercentage = ThresholdPercentage;
                    // Both values are captured before the snapshot. This way only the very first
                    // image, when no image is shown yet, seeds the slider from the saved
                    // percentage.
                    initialSetupForThresholdSliderNeeded = AdjustableSingleImageViewModel.CurrentImage == null;

                    // The result is used as a file path; the image is read from it and later
                    // overwritten.
                    snapshot = CurrentMicroscopeManager.GrabSnapshot();
                    DispatcherService.Invoke(new Action(() =>
                    {
                        List<AdjustableSingleImage> imagesList = new List<AdjustableSingleImage>();
                        using Mat mat = Cv2.ImRead(snapshot, ImreadModes.AnyDepth);
                        // Scaling by 1/256 maps the 16-bit range onto 8 bits; for example 65535
                        // becomes about 255 and 256 becomes 1.
                        mat.ConvertTo(mat, MatType.CV_8UC1, 1/256.0);//convert from 16bit to 8bit. We need to do this as none of our processing services can handle 16bit image.
                        // The 8-bit version replaces the snapshot file, so the "Original" entry
                        // below shows the converted image.
                        mat.SaveImage(snapshot);

                        if (configurationService.Configuration.BseCalibrationSupported)
                        {
                            using var calibratedBseImage      = mat.ToBitmap();
                            // The calibrated copy is written next to the snapshot under a fixed
                            // name, so each acquisition overwrites the previous one.
                            var calibratedBseImageSavePath = Path.Combine(Path.GetDirectoryName(snapshot), "calibratedImage.tif");
                            BseCalibrationService.ApplyCurrentCalibration(calibratedBseImage, calibratedBseImageSavePath);
                            // When calibration is supported, the calibrated image is added before
                            // the original and so is listed first.
                            imagesList.Add(new AdjustableSingleImage("Calibrated", calibratedBseImageSavePath));
                        }
                        imagesList.Add(new AdjustableSingleImage("Original",  snapshot));

                        AdjustableSingleImageViewModel.UpdateImages(imagesList);

                        if (initialSetupForThresholdSliderNeeded)
                        {
                            var rangeMax = AdjustableSingleImageViewModel.ThresholdHistogramViewModel.RangeMax;
                            // This maps the stored percentage onto the histogram range. For
                            // example, a RangeMax of 200 and 25 percent gives GrayMin 50.
                            var grayMin = rangeMax * previousPercentage.RawValue / 100;
                            AdjustableSingleImageViewModel.ThresholdHistogramViewModel.GrayMin = grayMin;
                        }
                    }));
                }
            }
            catch (Exception ex)
            {
                // Any failure, whether in grabbing, converting or calibrating, is logged and shown
                // to the user instead of escaping the asynchronous command.
                const string errorMessage = "Error occured trying to grab snapshot for BSE image threshold editing";
                Log.Error(errorMessage, ex);
                DialogService.ShowUnexpectedError(errorMessage, ex);
            }
            finally
            {
                // Clearing the flag in finally re-enables the command even after an error.
                acquiring = false;
                AcquireNewImageCommand.RaiseCanExecuteChanged();
            }
        }

        private bool CanAcquireNewImage()
        {
            return CurrentMicroscopeManager != null && !acquiring;
        }

        private void DriveToTileSet()
        {
            // Only a tile layer has an origin to drive to. With any other selection, or none, the
            // command does nothing.
            var tl = SelectionService.CurrentLayer as ITileLayer;
            if (tl != null)
            {
                using (DialogService.ShowWaitingDialog("Moving stage to tile set. Please wait...", "Moving stage"))
                {
                    // The stage moves to the tile set's origin, passing this view model as the
                    // caller; the waiting dialog stays up until the move returns.
                    CurrentMicroscopeManager.MoveTo(this, tl.Origin.ToBaseType());
                }
            }
        }

        private bool CanDriveToTileSet()
        {
            // Selection is not checked here. The tile-layer check happens when the command
            // executes.
            return CurrentMicroscopeManager != null;
        }
    }

    public class BseImageAdjustmentWindowViewModel : MessageDialogViewModel<BseImageAdjustmentViewModel>
    {
        public BseImageAdjustmentWindowViewModel(Percentage startingPercentage)
        {
            Content = new BseImageAdjustmentViewModel(startingPercentage);
            Title = "BSE Adjustments";
            SetButtonPreset(ButtonPreset.OkCancel);
            // Non-modal, so the dialog does not block other windows while it is open.
            IsModal = false;
        }
    }
}
