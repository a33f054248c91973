/*
 * Backs a context menu that places mineralogy fiducial 1 or 2 at a clicked stage location. Each
 * command receives the click position as a string. That string is parsed to a stage point, which
 * the sample fiducial service maps to the sample area containing it. The availability check of
 * CreateFiducialsCommand applies three gates in order: a non-null parameter, a selected Bruker
 * provider, and a containing sample area. When a gate fails, it records a user-facing explanation
 * in CannotCreateFiducialReason. The numbered commands then create the fiducial, asking for
 * confirmation before they replace an existing one.
 */
namespace Maps.Analytics.Plugin.Controls.ContextMenu
{
    using System.Windows.Input;

    using Maps.Analytics.Plugin.Common;
    using Maps.Analytics.Plugin.Services;
    using Maps.Analytics.Plugin.Services.ConfigurationService;
    using Maps.Analytics.Plugin.Services.FdiService;
    using Maps.Analytics.Plugin.Services.SampleFiducialService;
    using Maps.Common.Services;
    using Maps.Plugins.Interfaces;
    using Maps.Plugins.Interfaces.Services.AnalyticsService;
    using MessageDialog = Maps.Plugins.Interfaces.Services.DialogFactoryService.Dialogs.MessageDialog;
    using Maps.Plugins.Interfaces.Services.DialogService;
    using Maps.Plugins.Services;
    using Maps.Plugins.ViewModels;

    public class AddMineralogyFiducialContextMenuViewModel : ViewModelBase
    {
        /// <summary>
        /// Holds the message shown when creation is blocked; null means the last availability check
        /// passed.
        /// </summary>
        private string cannotCreateFiducialReason;

        /// <summary>
        /// Resolved from the service locator on every access rather than captured once, so each
        /// call sees the instance registered at that moment; the dialog service below works the
        /// same way.
        /// </summary>
        private ISampleFiducialService sampleFiducialService => AnalyticsServices.Get<ISampleFiducialService>();

        private IDialogService dialogService => AnalyticsServices.Get<IDialogService>();

        public string CannotCreateFiducialReason
        {
            get
            {
                return this.cannotCreateFiducialReason;
            }
            set
            {
                this.cannotCreateFiducialReason = value;
                // Raising change notification lets bound UI refresh the explanation whenever an
                // availability check updates it.
                this.OnPropertyChanged(nameof(this.CannotCreateFiducialReason));
            }
        }

        /// <summary>
        /// Evaluated afresh on each read, so it reflects the provider and configuration at that
        /// moment.
        /// </summary>
        public bool SetupForMineralogy => IsBrukerProviderSelected();

        public ICommand CreateFiducialsCommand { get; }

        public ICommand CreateFiducial1Command { get; }

        public ICommand CreateFiducial2Command { get; }

        public AddMineralogyFiducialContextMenuViewModel()
        {
            // The execute action is empty, so this command serves only through its can-execute
            // check, which answers whether a fiducial can be placed and refreshes
            // CannotCreateFiducialReason.
            CreateFiducialsCommand = new MapsCommand(
                _ => { },
                stageLocation => CanAddMineralogyFiducial(stageLocation),
                "CreateFiducialsCommand");

            // Both numbered commands share one method and differ only in the fiducial ID they
            // pass.
            CreateFiducial1Command = new MapsCommand(
                stageLocation => AddMineralogyFiducial(1, stageLocation),
                "CreateFiducial1Command");

            CreateFiducial2Command = new MapsCommand(
                stageLocation => AddMineralogyFiducial(2, stageLocation),
                "CreateFiducial2Command");
        }

        /// <summary>
        /// The parameter must be the click position string, because the cast to string fails for
        /// any other type.
        /// </summary>
        private void AddMineralogyFiducial(int fiducialID, object param)
        {
            var clickPosition = this.ParseCommandParameter((string)param);
            var sampleArea = this.sampleFiducialService.GetSampleAreaContainingStageLocationPoint(clickPosition);

            // When the area already holds a fiducial with this ID, the user must confirm
            // replacement; any answer other than Yes leaves the existing fiducial untouched.
            if (this.sampleFiducialService.DoesFiducialExistsInSampleArea(sampleArea, fiducialID))
            {
                var result = this.dialogService.ShowMessage(
                    "Fiducial Creation",
                    $"Fiducial {fiducialID} already exists in this sample area. Do you want to replace it?",
                    MessageDialog.ButtonPreset.YesNo,
                    MessageDialog.DialogIcon.Question);

                if (result != MessageDialog.Result.Yes)
                {
                    return;
                }
            }

            // Reached either when no fiducial with this ID exists or after a Yes answer.
            this.sampleFiducialService.CreateFiducial(clickPosition, sampleArea, fiducialID);
        }

        private bool IsBrukerProviderSelected()
        {
            // Null-conditional access yields null when the analytics service or its current
            // session is missing, and the cast yields null when the provider is not an
            // IFdiService; either case makes the method return false.
            var fdiService = MapsServices.GetService<IAnalyticsService>()?.Current?.ProviderService as IFdiService;
            var configuration = AnalyticsServices.Get<IConfigurationService>().Configuration;

            // Both conditions must hold: a loaded FDI and a configuration that selects Bruker. For
            // example, a loaded FDI with another FDI type selected still returns false.
            return fdiService?.Fdi != null && configuration.SelectedFdi == FdiType.Bruker;
        }

        /// <summary>
        /// The sample-area lookup is reached only once the parameter is present and the Bruker
        /// provider is selected.
        /// </summary>
        private bool CanAddMineralogyFiducial(object param)
        {
            // A null parameter returns false without touching CannotCreateFiducialReason, so any
            // previous explanation stays in place.
            if (param == null)
            {
                Log.Error("null parameter passed to logic check to see if we can create a mineralogy fiducial at the clicked location in the viewer. The parameter should be the clicked coordinates.");
                return false;
            }

            if (!this.IsBrukerProviderSelected())
            {
                this.CannotCreateFiducialReason = "The Bruker analytics provider must be set. Go to Options > Settings > Analytics and select 'Bruker' as the detector provider";
                return false;
            }

            var clickPosition = this.ParseCommandParameter((string)param);
            // A null result from the lookup is what refuses creation here; the message below
            // covers both the missing-holder case and the outside-area case.
            var canExecute = this.sampleFiducialService.GetSampleAreaContainingStageLocationPoint(clickPosition) != null;

            if (!canExecute)
            {
                this.CannotCreateFiducialReason = $"A holder must be set in the project and selected location must be within a sample area";
            }
            else
            {
                // Clearing the reason on success stops a stale error from showing when a blocked
                // location is followed by a valid one.
                this.CannotCreateFiducialReason = null;
            }

            return canExecute;
        }
    }
}
