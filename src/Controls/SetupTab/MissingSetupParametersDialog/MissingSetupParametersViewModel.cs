/*
 * Dialog view model that asks for a resolution width and height, with a message naming the
 * analytics provider application that did not supply them. FinishedCommand is enabled only once
 * both values are present, and each setter makes it re-check. Running the command logs the values,
 * sets the Ok result and closes the dialog, after which callers can read ResolutionWidth and
 * ResolutionHeight. A static constructor registers MissingSetupParametersView as the view for this
 * type before the first instance exists.
 */
using Maps.Plugins.Views.Services.DialogFactoryService.Dialogs.MessageDialog;
using Maps.Plugins.Interfaces.Services.DialogFactoryService.Dialogs.MessageDialog.Contents;
using Maps.Plugins.ViewModels;
using Maps.Common.Services;
using Maps.Plugins.Interfaces;
using Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider;
using Maps.Plugins.Interfaces.Services.ViewLookupService;
using Maps.Plugins.Services;

namespace Maps.Analytics.Plugin.Controls.SetupTab.MissingSetupParametersDialog
{
    public class MissingSetupParametersViewModel : MessageDialogViewModel<ISimpleMessageContentViewModel>
    {
        private int? resolutionWidth;
        private int? resolutionHeight;

        /// <summary>
        /// Resolved on every access. This is null when there is no analytics service or no current
        /// provider, and DialogMessage dereferences it without a check.
        /// </summary>
        private IAnalyticsProviderService providerService =>
            MapsServices.GetService<Maps.Plugins.Interfaces.Services.AnalyticsService.IAnalyticsService>()?.Current
                ?.ProviderService;

        public IMapsCommand FinishedCommand { get; }

        public int? ResolutionWidth
        {
            get { return resolutionWidth; }
            set
            {
                resolutionWidth = value;
                OnPropertyChanged(nameof(ResolutionWidth));
                // Lets the bound button re-evaluate whether both values are now present.
                FinishedCommand.RaiseCanExecuteChanged();
            }
        }

        public int? ResolutionHeight
        {
            get { return resolutionHeight; }
            set
            {
                resolutionHeight = value;
                OnPropertyChanged(nameof(ResolutionHeight));
                FinishedCommand.RaiseCanExecuteChanged();
            }
        }

        public string DialogMessage
        {
            get
            {
                // For a provider named App, this reads "App didn't supply some required fields.
                // Please fill them in as they are in App."
                return providerService.ProviderApplicationName +
                       " didn't supply some required fields. Please fill them in as they are in " +
                       providerService.ProviderApplicationName + ".";
            }
        }


        /// <summary>
        /// Runs once per type, before the first instance is created or any static member is used,
        /// so the view lookup can find the view when the dialog is shown.
        /// </summary>
        static MissingSetupParametersViewModel()
        {
            MapsServices.GetService<IViewLookupService>().RegisterView<MissingSetupParametersViewModel>(
                () => { return new MissingSetupParametersView(); });
        }

        public MissingSetupParametersViewModel() : base()
        {
            Title = "Missing Fields";
            // Created in the constructor so it exists before any setter runs, since both
            // resolution setters call it; object initializers run after this.
            FinishedCommand = new MapsCommand(_ => FinishAndClose(), CanExecuteFinishedCommand);
        }

        private void FinishAndClose()
        {
            Log.Info($"[{Title} dialog] Confirmed with values: ResolutionWidth = {ResolutionWidth}, ResolutionHeight = {ResolutionHeight}");
            Result = Plugins.Interfaces.Services.DialogFactoryService.Dialogs.MessageDialog.Result.Ok;
            Close();
        }

        private bool CanExecuteFinishedCommand(object p)
        {
            return AreSettingsFilledIn();
        }

        private bool AreSettingsFilledIn()
        {
            // Any value counts as filled in, including zero or a negative number; only null blocks
            // the command.
            return ResolutionWidth.HasValue && ResolutionHeight.HasValue;
        }
    }
}
