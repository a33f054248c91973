using System;
using Maps.Analytics.Plugin.Common;
using Maps.Analytics.Plugin.Services;
using Maps.Analytics.Plugin.Services.BseCalibrationService;
using Maps.Analytics.Plugin.Services.BseStandardPositioningService;
using Maps.Plugins.Interfaces;
using Maps.Plugins.Interfaces.Services.AnalyticsService;
using Maps.Plugins.Interfaces.Services.DialogService;
using Maps.Plugins.Services;
using Maps.Plugins.ViewModels;

namespace Maps.Analytics.Plugin.Controls.Workflow
{
    public class BseCalibrationStandardViewModel : ViewModelBase
    {
        private string standardName;
        private byte bseValue;
        private bool bseValueIsNew;
        private bool isSelected;
        private bool imageSettingsMatchCalibration;
        private bool measuredBSEMatchesExpectedOrder;

        private IMicroscopeManager MicroscopeManager => AnalyticsServices.Get<IMicroscopeManager>();
        private IBseCalibrationService BseCalibrationService => AnalyticsServices.Get<IBseCalibrationService>();
        private IBseStandardPositioningService BseStandardPositioningService => AnalyticsServices.Get<IBseStandardPositioningService>();
        private IDialogService DialogService => AnalyticsServices.Get<IDialogService>();

        private bool StageIsNotMoving => !MicroscopeManager.IsStageMoving;

        public event EventHandler BseUpdated; 

        public string StandardName
        {
            get { return standardName; }
            set
            {
                standardName = value;
                OnPropertyChanged(nameof(StandardName));
            }
        }
        public byte BseValue
        {
            get { return bseValue; }
            set
            {
                bseValue = value;
                OnPropertyChanged(nameof(BseValue));
            }
        }

        /** 
         * When the bse of a standard is grabbed from the microscope this value is set to true. It is reset to
         * false once the calibration has been saved.
         **/
        public bool BseValueIsNew
        {
            get { return bseValueIsNew; }
            set
            {
                bseValueIsNew = value;
                OnPropertyChanged(nameof(BseValueIsNew));
                OnPropertyChanged(nameof(IsInvalid));
            }
        }

        public string ChemicalFormula { get; }

        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                isSelected = value;
                OnPropertyChanged(nameof(IsSelected));
            }
        }
        /// <summary>
        /// Evaluated on each read against the positioning service, so nothing raises a change
        /// notification for it; Refresh re-queries the commands that depend on it instead.
        /// </summary>
        public bool StagePositionSaved => BseStandardPositioningService.StandardHasPositionSaved(StandardName);
        
        /**
         * This property is set when a measured value is found invalid. This property is used
         * in the overall calibration to verify it's validity.
         **/
        public bool ImageSettingsMatchCalibration
        {
            get { return imageSettingsMatchCalibration; }
            set
            {
                imageSettingsMatchCalibration = value;
                OnPropertyChanged(nameof(ImageSettingsMatchCalibration));
                OnPropertyChanged(nameof(IsInvalid));
            }
        }
        
        /**
         * This property is set when a measured value is found invalid. This property is used
         * in the overall calibration to verify it's validity.
         **/
        public bool MeasuredBSEMatchesExpectedOrder
        {
            get { return measuredBSEMatchesExpectedOrder; }
            set
            {
                measuredBSEMatchesExpectedOrder = value;
                OnPropertyChanged(nameof(MeasuredBSEMatchesExpectedOrder));
                OnPropertyChanged(nameof(IsInvalid));
            }
        }

        /**
         * Invalid indicates a problematic error with the chosen standards' measured bse. This could be:
         * 1. The imaging settings used to measure the BSE of the standards are different from the ones stored with the calibration - This is only verified
         *    if the invalidated standard value is new.
         * 2  The standards ordering is incorrect. For example, if the use had [Chromium Standard 16%, Alloy Standard 101 100%, Copper 20%] selected and correctly
         *    measured the chromium to be less than 16%, alloy to be greater than 100% and copper to be 20%. If the chromium was measured at 20% the isInvalid
         *    flag would be set true.
         **/
        public bool IsInvalid => (BseValueIsNew && !ImageSettingsMatchCalibration) || (BseValueIsNew && !MeasuredBSEMatchesExpectedOrder);

        public IMapsAsyncCommand DriveToLocationCommand { get; }
        public IMapsCommand SetStageLocationCommand { get; }
        public IMapsAsyncCommand GrabBseCommand { get; }

        /**
         * The image settings used to measure the <b>BseValue</b>
         **/
        public IAnalyticsConsumerImagingSettings ImageSettingsUsed { get; private set; }


        /// <summary>
        /// Wraps one calibration standard and its measured BSE for display; the name, formula and
        /// stored BSE are copied from the standard once, so later changes to the standard are not
        /// reflected here.
        /// </summary>
        public BseCalibrationStandardViewModel(BseCalibrationStandard standard)
        {
            StandardName = standard.StandardName;
            BseValue = standard.MeasuredBse;
            ChemicalFormula = standard.ChemicalFormula;

            // This subscription keeps the view model reachable from the microscope manager until
            // it is disposed; OnDispose removes it.
            MicroscopeManager.IsStageMovingChanged += MicroscopeManagerOnIsStageMovingChanged;

            DriveToLocationCommand = new MapsAsyncCommand(_ => DriveToStageLocation(),
                CanDriveStageToStandard, "DriveToLocationCommand");
            SetStageLocationCommand = new MapsCommand(_ => SetStageLocation(), CanSaveStageLocation, "SetStageLocationCommand");
            GrabBseCommand = new MapsAsyncCommand(_ => GrabBseWithDialog(), CanGrabBse, "GrabBseCommand");
        }

        protected override void OnDispose(bool disposing)
        {
            if (disposing)
            {
                MicroscopeManager.IsStageMovingChanged -= MicroscopeManagerOnIsStageMovingChanged;
            }

            base.OnDispose(disposing);
        }

        /// <summary>
        /// The stage state feeds every CanExecute here, so all three commands are re-queried
        /// whenever movement starts or stops.
        /// </summary>
        private void MicroscopeManagerOnIsStageMovingChanged(object sender, EventArgs e)
        {
            DriveToLocationCommand.RaiseCanExecuteChanged();
            SetStageLocationCommand.RaiseCanExecuteChanged();
            GrabBseCommand.RaiseCanExecuteChanged();
        }

        private bool CanDriveStageToStandard()
        {
            // Driving and grabbing both need a saved position to go to, while saving a position
            // only needs the stage at rest.
            return StageIsNotMoving && StagePositionSaved;
        }
        private bool CanSaveStageLocation()
        {
            return StageIsNotMoving;
        }
        private bool CanGrabBse()
        {
            return StageIsNotMoving && StagePositionSaved;
        }

        private void DriveToStageLocation()
        {
            Log.Info($"Driving stage to {StandardName} standard saved position");
            BseStandardPositioningService.DriveToStandard(StandardName);
        }
        private void SetStageLocation()
        {
            Log.Info($"Updating {StandardName} standard stage position to current stage position");

            // Overwrites any earlier position saved for this standard name.
            var currentPosition = BseStandardPositioningService.GetCurrentStagePosition();
            BseStandardPositioningService.SaveStandardPositioning(currentPosition, StandardName);
            
            Refresh();
        }
        private void GrabBseWithDialog()
        {
            using (DialogService.ShowWaitingDialog($"Moving to and acquiring image at {StandardName} calibration standard...", "Please wait"))
            {
                GrabBse();
            }
        }

        /// <summary>
        /// The stage is driven to the standard before reading, so the value belongs to the saved
        /// position rather than wherever the stage was. The imaging settings are captured after the
        /// read so that validation compares the settings that were in effect for this measurement.
        /// </summary>
        public void GrabBse()
        {
            Log.Info($"Grabbing bse image for {StandardName} calibration standard");
            
            BseStandardPositioningService.DriveToStandard(StandardName);
            BseValue = BseCalibrationService.GetBseHere();
            BseValueIsNew = true;
            ImageSettingsUsed = BseCalibrationService.GetCurrentMicroscopeImagingSettings();

            Refresh();
            // Raised last, after the value, the new flag and the settings are all set, because the
            // listener validates and may save from these fields.
            BseUpdated?.Invoke(this, EventArgs.Empty);
        }

        private void Refresh()
        {
            DriveToLocationCommand.RaiseCanExecuteChanged();
            GrabBseCommand.RaiseCanExecuteChanged();
            SetStageLocationCommand.RaiseCanExecuteChanged();
        }
    }
}
