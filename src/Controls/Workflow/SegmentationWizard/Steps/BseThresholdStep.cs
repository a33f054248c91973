using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using Maps.Common.Extensions;
using Maps.Plugins.Interfaces;
using Maps.Plugins.Interfaces.Services;
using Maps.Plugins.Interfaces.Services.DialogFactoryService;
using Maps.Plugins.Interfaces.Services.DialogFactoryService.Dialogs.ProgressDialog;
using Maps.Plugins.Interfaces.Services.DialogFactoryService.Dialogs.ProgressDialog.Contents;
using Maps.Plugins.Interfaces.Services.DialogService;
using Maps.Plugins.Interfaces.Workflow;
using Maps.Plugins.Services;
using MessageDialog = Maps.Plugins.Interfaces.Services.DialogFactoryService.Dialogs.MessageDialog;

namespace Maps.Analytics.Plugin.Controls.Workflow.SegmentationWizard.Steps
{
    /// <summary>
    /// First wizard step. It acquires a BSE image from the microscope and sets the background
    /// threshold shared by particle and grain segmentation.
    /// </summary>
    public class BseThresholdStep : SegmentationWizardStepBase
    {
        /// <summary>
        /// A null manager means no microscope is attached; MicroscopeAvailable reports that case.
        /// </summary>
        private IMicroscopeManager microscopeManager;
        private IDialogService dialogService;
        private bool promptForTileSetSettingsRequired;

        /// <summary>
        /// Gets a value indicating whether [skip step].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [skip step]; otherwise, <c>false</c>.
        /// </value>
        public override bool SkipStep => false;

        /// <summary>
        /// Gets a value indicating whether this instance can drive to tile set.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance can drive to tile set; otherwise, <c>false</c>.
        /// </value>
        public bool MicroscopeAvailable => microscopeManager != null;

        /// <summary>
        /// Gets or sets the bse threshold.
        /// </summary>
        /// <value>
        /// The bse threshold.
        /// </value>
        public short BseThreshold
        {
            // The getter reads only the particle settings; the setter keeps the grain settings
            // equal to it.
            get => workflow.ParticleSplitSettings.BackgroundThreshold;
            set
            {
                // A value outside 0-255 throws InvalidDataException before either setting is
                // stored.
                if (value < byte.MinValue || value > byte.MaxValue)
                {
                    throw new InvalidDataException($"Bse threshold value must be set within the range of {byte.MinValue}-{byte.MaxValue}");
                }

                // Both settings objects must hold the same threshold, so they are always written
                // together.
                workflow.ParticleSplitSettings.BackgroundThreshold = value;
                workflow.GrainSegmentationSettings.BackgroundThreshold = value;
                UpdateThresholdImage();
            }
        }

        /// <summary>
        /// Occurs when [acquisition request finished].
        /// </summary>
        public event Action<bool> AcquisitionRequestFinished;
        
        /// <summary>
        /// Gets the BSE image.
        /// </summary>
        /// <value>
        /// The BSE image.
        /// </value>
        public BitmapImage BseImage => workflow.ImageHandler.BseImage;

        /// <summary>
        /// Gets the threshold mask image.
        /// </summary>
        /// <value>
        /// The threshold mask image.
        /// </value>
        public WriteableBitmap ThresholdMaskImage => workflow.ImageHandler.ThresholdMaskImage;

        /// <summary>
        /// Initializes a new instance of the <see cref="BseThresholdStep" /> class.
        /// </summary>
        /// <param name="workflow">The workflow.</param>
        /// <param name="microscopeManager">The microscope manager.</param>
        /// <param name="dialogService">The dialog service.</param>
        public BseThresholdStep(ISegmentationWizardWorkflow workflow, IMicroscopeManager microscopeManager, IDialogService dialogService)
            : base("Background BSE", workflow)
        {
            this.microscopeManager = microscopeManager;
            this.dialogService = dialogService;
        }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        public override void Initialize()
        {
            // The microscope is re-prompted after every reset, and the step counts as incomplete
            // until a new image is acquired.
            promptForTileSetSettingsRequired = true;
            IsCompleted = false;
            base.Initialize();
        }

        /// <summary>
        /// Drives to tile set.
        /// </summary>
        public void DriveToTileSet()
        {
            try
            {
                StepIsBusy = true;
                microscopeManager.MoveTo(this, workflow.AssociatedTileLayer.Origin.ToBaseType());
            }
            finally
            {
                StepIsBusy = false;
            }
        }

        /// <summary>
        /// Acquires the tile image.
        /// </summary>
        public async void AcquireTileImage()
        {
            // The prompt and the microscope setup happen once per initialization; later
            // acquisitions skip straight to the snapshot.
            if (promptForTileSetSettingsRequired)
            {
                if (!PromptForApplyingTileSetSettings())
                {
                    // move back to segmentation wizard
                    AcquisitionRequestFinished?.Invoke(false);
                    return;
                }

                // The flag is cleared only after the settings have been applied, so a declined
                // prompt or a failed update asks again next time.
                try
                {
                    await ApplyTileSetSettingsToMicroscope();
                }
                catch (Exception e)
                {
                    dialogService.ShowUnexpectedError("Something went wrong when applying the tile set settings to the microscope.", e);
                    AcquisitionRequestFinished?.Invoke(false);
                    return;
                }

                promptForTileSetSettingsRequired = false;
            }

            var imageWasAcquired = false;
            try
            {
                StepIsBusy = true;

                var snapshotFilePath = microscopeManager.GrabSnapshot();
                workflow.ImageHandler.UpdateFromSnapShotFile(snapshotFilePath);
                UpdateThresholdImage();
                // Converts the horizontal field width to microns per pixel. For example, 1000 px
                // across 0.0005 m gives 2e6 px/m, which is 2 px/µm, so the pixel size is 0.5 µm.
                var hfw = microscopeManager.Hfw.Meters;
                var hfwPixels = workflow.ImageHandler.BseImageSize.Width / hfw;
                var pixelSizeInMicrons = hfwPixels / 1e6;
                var bsePixelSizeInMicrons = 1.0 / pixelSizeInMicrons;

                workflow.ParticleSplitSettings.BsePixelSizeInMicrons = bsePixelSizeInMicrons;
                workflow.GrainSegmentationSettings.BsePixelSizeInMicrons = bsePixelSizeInMicrons;

                // The step is marked complete, and the acquisition reported as done, only if every
                // line above succeeded.
                IsCompleted = true;
                imageWasAcquired = true;
            }
            catch (Exception e)
            {
                dialogService.ShowUnexpectedError("Something went wrong when acquiring the BSE image.", e);
            }
            finally
            {
                AcquisitionRequestFinished?.Invoke(imageWasAcquired);
                StepIsBusy = false;
            }
        }

        private bool PromptForApplyingTileSetSettings()
        {
            string title = "Update System State";
            string message = "We must apply the tile set's imaging conditions to the microscope to ensure a correct BSE threshold value. This is required to continue. Are you okay updating the state of the microscope?";
            MessageDialog.Result result = dialogService.ShowMessage(title, message,
                MessageDialog.ButtonPreset.OkCancel, MessageDialog.DialogIcon.Question);
            return result == MessageDialog.Result.Ok;
        }
        /// <summary>
        /// Applies the tile set settings to microscope.
        /// </summary>
        private Task ApplyTileSetSettingsToMicroscope()
        {
            // Runs on a worker thread so the UI stays responsive, with a waiting dialog open while
            // the microscope is updated.
            return Task.Factory.StartNew(() =>
            {
                using (dialogService.ShowWaitingDialog("Applying tile set settings to Microscope. Please wait...",
                    "Updating Microscope State"))
                {
                    microscopeManager.ApplyTileSetDefinition(this, workflow.AssociatedTileLayer);
                }
            });
        }

        private void UpdateThresholdImage()
        {
            // The mask is adjusted with a byte, so values outside 0-255 are rejected instead of
            // being cast and wrapped.
            if (BseThreshold < byte.MinValue || BseThreshold > byte.MaxValue)
            {
                throw new InvalidDataException($"Bse threshold value must be set within the range of {byte.MinValue}-{byte.MaxValue}");
            }

            workflow.ImageHandler.AdjustThresholdImage((byte) BseThreshold);
        }
    }
}
