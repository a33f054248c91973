/*
 * Provides the menu command that imports a mineralogy measurement template CSV into tile sets. The
 * command is enabled only while a Bruker FDI provider is active, and its can-execute state is
 * re-raised whenever the analytics settings change. Executing it prompts for a file on the calling
 * thread. The import then runs on a background task behind a cancellable progress dialog. Failures
 * returned by the import service are shown as a warning, cancellation ends quietly, and thrown
 * exceptions are logged and reported as unexpected errors.
 */
namespace Maps.Analytics.Plugin.Controls.MenuBar
{
    using System;
    using System.Linq;
    using System.Threading.Tasks;

    using Fei.Types;

    using Maps.Analytics.Plugin.Common;
    using Maps.Analytics.Plugin.Services.ConfigurationService;
    using Maps.Analytics.Plugin.Services.FdiService;
    using Maps.Analytics.Plugin.Services.MineralogyCsvImportService;
    using Maps.Analytics.Plugin.Services.SampleFiducialService;
    using Maps.Common.Services;
    using Maps.Plugins.Interfaces;
    using Maps.Plugins.Interfaces.Services.AnalyticsService;
    using Maps.Plugins.Interfaces.Services.DialogFactoryService;
    using Maps.Plugins.Interfaces.Services.DialogService;
    using Maps.Plugins.ViewModels;
    using Maps.Plugins.ViewModels.Interfaces;

    public class AnalyticsMenuItemsViewModel : ViewModelBase
    {
        private readonly IMineralogyCsvImportService mineralogyCsvImportService;
        private readonly IDialogService dialogService;
        private readonly IDialogFactoryService dialogFactoryService;

        /// <summary>
        /// Remembers the folder of the last imported file so the next file prompt opens there; null
        /// until the first import starts.
        /// </summary>
        private string previousDirectory;

        private readonly ISettings analyticsSettings;

        public IMapsCommand ImportMineralogyCsvCommand { get; }

        public AnalyticsMenuItemsViewModel(
            IMineralogyCsvImportService mineralogyCsvImportService,
            IDialogService dialogService,
            IDialogFactoryService dialogFactoryService,
            ISettings analyticsSettings)
        {
            this.mineralogyCsvImportService = mineralogyCsvImportService;
            this.dialogService = dialogService;
            this.dialogFactoryService = dialogFactoryService;
            this.analyticsSettings = analyticsSettings;

            ImportMineralogyCsvCommand = new MapsCommand(
                _ => ImportMineralogyCsv(),
                () => IsBrukerProviderSelected(),
                "ImportMineralogyCsvCommand");
            // Without this subscription, the command would keep its old enabled state after the
            // user switches the FDI provider in settings.
            analyticsSettings.AreSettingsChanged += AnalyticsSettings_AreSettingsChanged;
        }

        protected override void OnDispose(bool disposing)
        {
            if (disposing)
            {
                // Detaching releases the settings object's reference to this view model.
                analyticsSettings.AreSettingsChanged -= AnalyticsSettings_AreSettingsChanged;
            }
            base.OnDispose(disposing);
        }

        private void AnalyticsSettings_AreSettingsChanged(object sender, EventArgs e)
        {
            ImportMineralogyCsvCommand.RaiseCanExecuteChanged();
        }

        private void ImportMineralogyCsv()
        {
            FilePromptResults results = dialogService.PromptForOpenFile(
                "Import Mineralogy Measurement Template",
                this.previousDirectory,
                string.Empty,
                "Mineralogy Measurement Template (*.csv)|*.csv",
                "csv");

            // Any result other than Ok, such as a cancelled prompt, ends the command without
            // importing.
            if (results.Result == Maps.Plugins.Interfaces.Services.DialogFactoryService.Dialogs.MessageDialog.Result.Ok)
            {
                // The import runs on a separate task so that parsing and tile set creation do not
                // block the calling thread; the returned task is not awaited.
                Task.Factory.StartNew(() => ImportAsync(results));
            }
        }

        /// <summary>
        /// Runs on the background task. Every exception is caught here, since nothing observes the
        /// task.
        /// </summary>
        private void ImportAsync(FilePromptResults results)
        {
            try
            {
                IMineralogyCsvImportResult result = null;
                using (var progressDialog = dialogFactoryService.CreateProgressDialog("Importing Mineralogy Measurement Template File", "Creating tile sets from csv file..."))
                {
                    // The cancel button is exposed so the user can stop the import; the dialog's
                    // token is passed to the import service below.
                    progressDialog.IsCancelVisible = true;
                    progressDialog.ShowDialog();

                    // Recorded as soon as the import starts, so even a failed import updates the
                    // starting folder of the next prompt.
                    this.previousDirectory = System.IO.Path.GetDirectoryName(results.SelectedFilename);
                    // The service's progress value is multiplied by 100 before display, so 0.25
                    // shows as 25.
                    result = mineralogyCsvImportService.CreateTileSetsFromCsv(
                        results.SelectedFilename,
                        progress => progressDialog.Content.Progress = 100 * progress,
                        progressDialog.CancellationToken);
                }
                // Checked after the using block, so the progress dialog is already disposed when a
                // warning appears.
                if (result.Succeeded == false)
                {
                    // A user cancellation counts as unsuccessful but needs no message.
                    if (result.Cancelled)
                    {
                        return;
                    }

                    string message = $"Mineralogy measurement template could not be imported due to the following:\n\n{result.ErrorMessage}\n\nPlease fix the mineralogy measurement template file and try again.";
                    dialogService.ShowMessage("Import Failed", message, Maps.Plugins.Interfaces.Services.DialogFactoryService.Dialogs.MessageDialog.ButtonPreset.Ok, Maps.Plugins.Interfaces.Services.DialogFactoryService.Dialogs.MessageDialog.DialogIcon.Warning);
                }
            }
            catch (Exception e)
            {
                // The same text goes to the log and to the user-facing error dialog.
                var logMessage = "Error importing mineralogy measurement template";
                Maps.Plugins.Services.Log.Error(logMessage, e);
                this.dialogService.ShowUnexpectedError(logMessage, e);
            }
        }

        /// <summary>
        /// Uses the same gate as the fiducial context menu: true only when the current provider is
        /// an IFdiService with a loaded FDI and the configuration selects Bruker.
        /// </summary>
        private bool IsBrukerProviderSelected()
        {
            var fdiService = MapsServices.GetService<IAnalyticsService>()?.Current?.ProviderService as IFdiService;
            var configuration = Services.AnalyticsServices.Get<IConfigurationService>().Configuration;

            return fdiService?.Fdi != null && configuration.SelectedFdi == FdiType.Bruker;
        }
    }
}
