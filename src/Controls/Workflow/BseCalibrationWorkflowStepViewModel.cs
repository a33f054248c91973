/*
 * Drives the single BSE calibration page. When the workflow step raises Initialized, it loads or
 * creates the calibration for the microscope's current imaging settings, builds one standard view
 * model per stored standard and fills two or three standard slots. Each standard's BseUpdated
 * event re-validates imaging settings and BSE ordering. When every used slot has a fresh value and
 * none is invalid, the slot choices are copied back into the calibration and saved. IsSelected on
 * the standard view models mirrors which ones occupy an active slot.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Fei.Applications.Perseus.Base.Types;
using Maps.Analytics.Plugin.Common;
using Maps.Analytics.Plugin.Services;
using Maps.Analytics.Plugin.Services.BseCalibrationService;
using Maps.Analytics.Plugin.Services.BseStandardPositioningService;
using Maps.Plugins.Interfaces;
using Maps.Plugins.Interfaces.Services.DialogService;
using Maps.Plugins.ViewModels;
using Maps.Analytics.Plugin.Services.NanominAppService;
using Maps.Plugins.Services;

namespace Maps.Analytics.Plugin.Controls.Workflow
{
    public class BseCalibrationWorkflowStepViewModel : ViewModelBase
    {
        /// <summary>
        /// Calibration being edited; it is replaced on every Initialized event and written back
        /// before each save.
        /// </summary>
        private BseCalibration currentCalibration;
        private readonly BseCalibrationWorkflowStep workflowStep;
        private BseCalibrationStandardViewModel calibrationStandard1;
        private BseCalibrationStandardViewModel calibrationStandard2;
        private BseCalibrationStandardViewModel calibrationStandard3;
        /// <summary>
        /// When false, slot 3 may still hold a view model, but it is not marked selected and its
        /// value is not saved.
        /// </summary>
        private bool use3Standards;
        private bool showCalibrationWasSaved;
        private bool showCalibrationErrors;

        private IBseCalibrationService bseCalibrationService => AnalyticsServices.Get<IBseCalibrationService>();
        private IBseStandardPositioningService bseStandardPositioningService => AnalyticsServices.Get<IBseStandardPositioningService>();
        private IDialogService DialogService => AnalyticsServices.Get<IDialogService>();

        private INanominAppService nanominAppService => AnalyticsServices.Get<INanominAppService>();

        /// <summary>
        /// Every standard of the current calibration, rebuilt on each initialization; the three
        /// slots reference items of this collection.
        /// </summary>
        public ObservableCollection<BseCalibrationStandardViewModel> CalibrationStandardVMs { get; }

        public BseCalibrationStandardViewModel CalibrationStandard1
        {
            get { return calibrationStandard1; }
            set
            {
                // The old occupant is deselected before the new one is selected, so assigning the
                // same view model again leaves it selected.
                DeselectVm(calibrationStandard1);

                calibrationStandard1 = value;

                SelectVm(calibrationStandard1);

                OnPropertyChanged(nameof(CalibrationStandard1));
            }
        }
        public BseCalibrationStandardViewModel CalibrationStandard2
        {
            get { return calibrationStandard2; }
            set
            {
                DeselectVm(calibrationStandard2);

                calibrationStandard2 = value;

                SelectVm(calibrationStandard2);

                OnPropertyChanged(nameof(CalibrationStandard2));
            }
        }
        public BseCalibrationStandardViewModel CalibrationStandard3
        {
            get { return calibrationStandard3; }
            set
            {
                // Selection flags change only while slot 3 is in use, so a view model parked here
                // in two-standard mode stays unselected.
                if (Use3Standards)
                {
                    DeselectVm(calibrationStandard3);
                }

                calibrationStandard3 = value;

                if (Use3Standards)
                {
                    SelectVm(calibrationStandard3);
                }

                OnPropertyChanged(nameof(CalibrationStandard3));
            }
        }

        /// <summary>
        /// With Use3Standards false the third slot is ignored. CanUpdateAllStandards and
        /// ValidateCalibrationState evaluate this first, and short-circuiting keeps the two
        /// properties below from reading members of an empty slot.
        /// </summary>
        private bool AllStandardsAreInitialized => CalibrationStandard1 != null && CalibrationStandard2 != null &&
                                                   (!Use3Standards || Use3Standards && CalibrationStandard3 != null);
        private bool AllStandardsHaveStagePositionSaved => CalibrationStandard1.StagePositionSaved && CalibrationStandard2.StagePositionSaved
                                                   && (!Use3Standards || Use3Standards && CalibrationStandard3.StagePositionSaved);
        private bool AllStandardsHaveNewBseValue => CalibrationStandard1.BseValueIsNew && CalibrationStandard2.BseValueIsNew && 
                                                    (!Use3Standards || Use3Standards && CalibrationStandard3.BseValueIsNew);

        public bool Use3Standards
        {
            get { return use3Standards; }
            set
            {
                use3Standards = value;
                // Selects or deselects whatever sits in slot 3 to match the new mode, then
                // refreshes command availability.
                UpdateAvailabilityOfStandard3();

                OnPropertyChanged(nameof(Use3Standards));
            }
        }

        public bool ShowCalibrationWasSaved
        {
            get { return showCalibrationWasSaved; }
            set
            {
                showCalibrationWasSaved = value;
                OnPropertyChanged(nameof(ShowCalibrationWasSaved));
            }
        }

        public bool ShowCalibrationErrors
        {
            get { return showCalibrationErrors; }
            set
            {
                showCalibrationErrors = value;
                OnPropertyChanged(nameof(ShowCalibrationErrors));
                // The message text is constant; this notification prompts bindings to re-read it
                // whenever error visibility changes.
                OnPropertyChanged(nameof(CalibrationErrorMessage));
            }
        }

        public string CalibrationErrorMessage
        {
            get
            {
                return "One or more measured standards does not have a valid measurement. Please check the following:" + Environment.NewLine + Environment.NewLine +
                       "•Verify current standard imaging settings match with tile set image settings." + Environment.NewLine +
                       "•Verify standard locations." + Environment.NewLine +
                       "•Verify standards in these locations match the selected standard in the drop down.";
            }
        }

        public IMapsCommand ToggleUseOf3StandardsCommand { get; set; }
        public IMapsAsyncCommand UpdateAllStandardsCommand { get; set; }

        public BseCalibrationWorkflowStepViewModel(BseCalibrationWorkflowStep workflowStep)
        {
            this.workflowStep = workflowStep;
            // Standards are not loaded here; they are built when the step raises Initialized,
            // using the imaging settings current at that moment.
            workflowStep.Initialized += StepOnInitialized;
            CalibrationStandardVMs = new ObservableCollection<BseCalibrationStandardViewModel>();
            // A newly saved stage position can make UpdateAllStandards executable, since that
            // command needs a saved position for every used slot.
            bseStandardPositioningService.StagePositionSaved += BseStandardPositioningService_StagePositionSaved;
            ToggleUseOf3StandardsCommand = new MapsCommand(_ => ToggleUseOf3Standards(), nameof(ToggleUseOf3StandardsCommand));
            UpdateAllStandardsCommand = new MapsAsyncCommand(_ => UpdateAllStandards(), () => CanUpdateAllStandards, nameof(UpdateAllStandardsCommand));
        }

        protected override void OnDispose(bool disposing)
        {
            if (disposing)
            {
                // Detaches from both event sources so they stop calling back into this view model
                // after disposal.
                bseStandardPositioningService.StagePositionSaved -= BseStandardPositioningService_StagePositionSaved;
                workflowStep.Initialized -= StepOnInitialized;
            }

            base.OnDispose(disposing);
        }

        private void BseStandardPositioningService_StagePositionSaved(object sender, EventArgs e)
        {
            UpdateAllStandardsCommand.RaiseCanExecuteChanged();
        }

        private void StepOnInitialized(object sender, EventArgs e)
        {
            // Uses the calibration stored for the current imaging settings, or creates one for
            // them when the lookup returns null.
            var imageSettings = bseCalibrationService.GetCurrentMicroscopeImagingSettings();
            currentCalibration = bseCalibrationService.GetCalibrationForImageSettings(imageSettings);
            if (currentCalibration == null)
            {
                currentCalibration = bseCalibrationService.CreateCalibrationForImageSettings(imageSettings);
            }
            // Sets the field rather than the property, so no selection change or notification
            // happens while the slots are rebuilt; Refresh below raises the Use3Standards
            // notification.
            use3Standards = currentCalibration.StandardsUsed == 3;

            InitializeCalibrationViewModels();

            Refresh();
        }

        private void InitializeCalibrationViewModels()
        {
            ShowCalibrationWasSaved = false;
            ShowCalibrationErrors = false;

            // Clearing first detaches old view models and empties the slots, so
            // SetStandardsToDefaultsIfNeeded only fills slots that no stored ChosenIndex claimed.
            ClearCalibrationViewModels();
            SetupStandardsViewModels();
            SetStandardsToDefaultsIfNeeded();
        }

        private void SetupStandardsViewModels()
        {
            foreach (var standard in currentCalibration.Standards)
            {
                var standardVm = new BseCalibrationStandardViewModel(standard);
                standardVm.BseUpdated += BseUpdated;
                CalibrationStandardVMs.Add(standardVm);

                // Restores a slot from the stored ChosenIndex of 1, 2 or 3; any other index, such
                // as -1, leaves the standard unassigned.
                SetUpPreviousUserSelection(standard, standardVm);
            }
        }

        private void SetUpPreviousUserSelection(BseCalibrationStandard standard, BseCalibrationStandardViewModel standardVm)
        {
            if (standard.ChosenIndex == 1)
            {
                CalibrationStandard1 = standardVm;
            }
            else if (standard.ChosenIndex == 2)
            {
                CalibrationStandard2 = standardVm;
            }
            else if (standard.ChosenIndex == 3)
            {
                CalibrationStandard3 = standardVm;
            }
        }

        private void SetStandardsToDefaultsIfNeeded()
        {
            // Fills each empty slot in order with the first standard not held by another slot.
            // Example: with standards A, B, C and only B stored at index 2, slot 1 gets A and slot
            // 3 gets C. With fewer standards than slots, the later slots stay null.
            if (CalibrationStandard1 == null)
            {
                CalibrationStandard1 = CalibrationStandardVMs.FirstOrDefault(vm => vm != CalibrationStandard2 && vm != CalibrationStandard3);
            }
            if (CalibrationStandard2 == null)
            {
                CalibrationStandard2 = CalibrationStandardVMs.FirstOrDefault(vm => vm != CalibrationStandard1 && vm != CalibrationStandard3);
            }
            if (CalibrationStandard3 == null)
            {
                CalibrationStandard3 = CalibrationStandardVMs.FirstOrDefault(vm => vm != CalibrationStandard1 && vm != CalibrationStandard2);
            }
        }

        private void BseUpdated(object sender, EventArgs e)
        {
            // Every single grab re-checks the whole set, so the grab that completes the required
            // measurements is the one that triggers the save.
            if (ValidateCalibrationState())
            {
                AutoSaveCalibration();
            }
        }

        private bool ValidateCalibrationState()
        {
            // Flags are refreshed before the early return, so each standard's IsInvalid stays
            // current even while some slots lack fresh values.
            ValidateStandards();

            // Returns false without showing errors when a slot is empty or any used standard has
            // not been grabbed since the last save.
            if (!AllStandardsAreInitialized || !AllStandardsHaveNewBseValue)
            {
                return false;
            }

            return IsCalibrationValid();
        }

        private void ToggleUseOf3Standards()
        {
            Use3Standards = !Use3Standards;
        }

        private void ClearCalibrationViewModels()
        {
            foreach (var standardVm in CalibrationStandardVMs)
            {
                // Detaching before clearing stops discarded view models from triggering an
                // autosave.
                standardVm.BseUpdated -= BseUpdated;
            }

            CalibrationStandardVMs.Clear();
            // Assigning null through the setters deselects the previous occupants.
            CalibrationStandard1 = null;
            CalibrationStandard2 = null;
            CalibrationStandard3 = null;
        }

        private void UpdateChosenIndices()
        {
            // Matches stored standards to slots by ordinal name comparison, giving 1, 2, 3 (only
            // in three-standard mode) or -1 for unused. If names repeat across slots, slot 1 wins.
            foreach (var standard in currentCalibration.Standards)
            {
                if (CalibrationStandard1.StandardName.Equals(standard.StandardName))
                {
                    standard.ChosenIndex = 1;
                }
                else if (CalibrationStandard2.StandardName.Equals(standard.StandardName))
                {
                    standard.ChosenIndex = 2;
                }
                else if (Use3Standards && CalibrationStandard3.StandardName.Equals(standard.StandardName))
                {
                    standard.ChosenIndex = 3;
                }
                else
                {
                    standard.ChosenIndex = -1;
                }
            }
        }

        private void UpdateAcquiredBseValues()
        {
            // Copies slot values into stored standards matched by name; a standard in no used slot
            // gets 0, so only the chosen two or three keep a measurement.
            foreach (var standard in currentCalibration.Standards)
            {
                if (CalibrationStandard1.StandardName.Equals(standard.StandardName))
                {
                    standard.MeasuredBse = CalibrationStandard1.BseValue;
                }
                else if (CalibrationStandard2.StandardName.Equals(standard.StandardName))
                {
                    standard.MeasuredBse = CalibrationStandard2.BseValue;
                }
                else if (Use3Standards && CalibrationStandard3.StandardName.Equals(standard.StandardName))
                {
                    standard.MeasuredBse = CalibrationStandard3.BseValue;
                }
                else
                {
                    standard.MeasuredBse = 0;
                }
            }
        }

        private void ApplyUISettingsToCalibration()
        {
            // Writes the slot choices back, so the next initialization restores them through
            // StandardsUsed and ChosenIndex.
            currentCalibration.StandardsUsed = Use3Standards ? 3 : 2;
            UpdateChosenIndices();
            UpdateAcquiredBseValues();
        }

        private void AutoSaveCalibration()
        {
            ShowCalibrationErrors = false;

            Log.Info("Auto saving calibration");

            ApplyUISettingsToCalibration();
            bseCalibrationService.SaveCalibration(currentCalibration);
            // Clearing BseValueIsNew after the save means the next autosave needs every used
            // standard to be grabbed again.
            ResetDirtyFlags();

            ShowCalibrationWasSaved = true;
        }

        private bool IsCalibrationValid()
        {
            // Scans the whole collection, not just the slots, but IsInvalid is false for any
            // standard whose BseValueIsNew is false.
            if (CalibrationStandardVMs.Any(s => s.IsInvalid))
            {
                ShowCalibrationErrors = true;
                return false;
            }
            return true;
        }

        private void ValidateStandards()
        {
            var standardViewModelsBeingUsed = GetStandardViewModelsBeingUsed();
            ValidateMeasurementsAreMadeWithCorrectImagingSettings(standardViewModelsBeingUsed);
            ValidateThatMeasuredValuesForStandardsMatchExpectedOrder(standardViewModelsBeingUsed);
        }

        private List<BseCalibrationStandardViewModel> GetStandardViewModelsBeingUsed()
        {
            // Slot 3 is added only in three-standard mode.
            var standardViewModelsBeingUsed = new List<BseCalibrationStandardViewModel>{calibrationStandard1, calibrationStandard2}; //standard 1 and standard 2 are always in use
            if (Use3Standards)
            {
                standardViewModelsBeingUsed.Add(calibrationStandard3);
            }

            return standardViewModelsBeingUsed;
        }

        private void ValidateMeasurementsAreMadeWithCorrectImagingSettings(List<BseCalibrationStandardViewModel> standardViewModels)
        {
            foreach (var standard in standardViewModels)
            {
                // A standard never grabbed has no recorded settings, so its flag keeps its
                // previous value; IsInvalid ignores it anyway until it is grabbed.
                if (standard.ImageSettingsUsed != null)
                {
                    standard.ImageSettingsMatchCalibration = standard.ImageSettingsUsed.AreEqual(currentCalibration.ImagingSettings);
                }
            }
        }

        private void ValidateThatMeasuredValuesForStandardsMatchExpectedOrder(List<BseCalibrationStandardViewModel> standardViewModels)
        {
            // Only standards with a fresh value take part. With none, the loop below does nothing.
            var measuredStandards = standardViewModels.Where(s => s.BseValueIsNew).ToList();
            if (measuredStandards.Count == 1)
            {
                // if we only have one measured standard then we won't have ranges to compare with, we'll consider this valid
                measuredStandards[0].MeasuredBSEMatchesExpectedOrder = true;
                return;
            }

            // Sorted by each formula's expected calibrated BSE percent, so a standard's measured
            // value must not exceed that of any standard later in this order.
            var measured = measuredStandards.OrderBy(s => bseCalibrationService.GetCalibratedBsePercent(s.ChemicalFormula)).ToList();

            foreach (var standard in measured)
            {
                // measuredStandards loses one item per pass, so this branch handles every standard
                // except the last. Example with expected order Cr, Cu, alloy: if they measure 40,
                // 60 and 200, Cr passes (40 <= 60) and Cu passes (60 <= 200). If Cr measures 70
                // instead, Cr fails because 70 > 60.
                if (measuredStandards.Count > 1)
                {
                    // if there is more than one item we want to make sure that the measured bse is less than all other items. For example if chromium Std 16 has been measured and
                    // alloy std 101 100% and cooper 20% have not been measured, then the received bse for chrome must be lower than everything else in the list
                    measuredStandards.Remove(standard);
                    var min = measuredStandards.Min(s => s.BseValue);
                    standard.MeasuredBSEMatchesExpectedOrder = standard.BseValue <= min;
                }
                else
                {
                    // if this is the last check in the list, for example if chrome std 16 and copper 20% are good but alloy std 101, 100% was measured at 16
                    // this will make sure that the last item is higher than everything else. Not measured values in this case are ignored.
                    var otherStandards = measured.Where(s => s != standard);
                    var max = otherStandards.Max(s => s.BseValue);
                    standard.MeasuredBSEMatchesExpectedOrder = standard.BseValue >= max;
                }
            }
        }

        private void ResetDirtyFlags()
        {
            // Clearing these also clears IsInvalid on the slot view models, since IsInvalid
            // requires BseValueIsNew.
            CalibrationStandard1.BseValueIsNew = false;
            CalibrationStandard2.BseValueIsNew = false;
            CalibrationStandard3.BseValueIsNew = false;
        }

        private void UpdateAvailabilityOfStandard3()
        {
            if (Use3Standards)
            {
                SelectVm(calibrationStandard3);
            }
            else
            {
                DeselectVm(calibrationStandard3);
            }

            Refresh();
        }

        private void DeselectVm(BseCalibrationStandardViewModel vm)
        {
            if (vm != null)
            {
                vm.IsSelected = false;
                // Raising the collection notification lets bindings that depend on per-item
                // selection re-evaluate.
                OnPropertyChanged(nameof(CalibrationStandardVMs));
            }
        }

        private void SelectVm(BseCalibrationStandardViewModel vm)
        {
            if (vm != null)
            {
                vm.IsSelected = true;
                // A newly filled slot can complete the set, so UpdateAllStandards availability is
                // re-evaluated.
                Refresh();
                OnPropertyChanged(nameof(CalibrationStandardVMs));
            }
        }

        private void UpdateAllStandards()
        {
            ShowCalibrationErrors = false;
            // Fresh-value flags are cleared first, so the autosave reached through BseUpdated
            // fires only after the last used standard in this run is grabbed.
            ResetDirtyFlags();

            // Progress reaches 100 in both modes: 1 + 33 × 3 with three standards, 0 + 50 × 2 with
            // two.
            var progressPerStandard = Use3Standards ? 33 : 50;
            var totalProgress = Use3Standards ? 1 : 0;
            var updateStandardMessage = "Gathering BSE value at {0} standard.";

            using (var dialog = DialogService.ShowWaitingDialog("Updating all standards", "Updating all standards"))
            {
                dialog.Content.Description = string.Format(updateStandardMessage, calibrationStandard1.StandardName);
                // GrabBse drives to the standard, measures it and raises BseUpdated, whose handler
                // validates and may save before control returns here.
                CalibrationStandard1.GrabBse();

                totalProgress += progressPerStandard;
                dialog.Content.UpdateProgress(totalProgress);

                // At the first invalid standard this shows errors and ends the run, so the later
                // slots keep their unmeasured state.
                if (!IsCalibrationValid())
                {
                    return;
                }

                dialog.Content.Description =
                    string.Format(updateStandardMessage, calibrationStandard2.StandardName);
                CalibrationStandard2.GrabBse();

                totalProgress += progressPerStandard;
                dialog.Content.UpdateProgress(totalProgress);

                if (!IsCalibrationValid())
                {
                    return;
                }

                if (Use3Standards)
                {
                    dialog.Content.Description =
                        string.Format(updateStandardMessage, calibrationStandard3.StandardName);
                    CalibrationStandard3.GrabBse();

                    totalProgress += progressPerStandard;
                    dialog.Content.UpdateProgress(totalProgress);

                    if (!IsCalibrationValid())
                    {
                        return;
                    }
                }

                // Any save has already run inside the last grab's BseUpdated handler; the dialog
                // closes when the using block ends.
                dialog.Content.Description = "Saving calibration results...";
            }
        }

        /// <summary>
        /// Re-evaluated by Refresh and after a stage position is saved.
        /// </summary>
        private bool CanUpdateAllStandards =>
            AllStandardsAreInitialized && AllStandardsHaveStagePositionSaved;

        private void Refresh()
        {
            // Also raises Use3Standards, so bindings pick up the value that StepOnInitialized
            // writes directly to the field.
            UpdateAllStandardsCommand.RaiseCanExecuteChanged();
            OnPropertyChanged(nameof(Use3Standards));
        }
    }
}
