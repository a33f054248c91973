/*
 * Content of the setup dialog. It shows an information icon and the provider application's name,
 * and offers a command that applies the currently selected layer's tile set definition to the
 * microscope. The static constructor registers SetupDialogContentView as its view. The microscope,
 * selection and provider services are resolved on every access rather than cached.
 */
using System.Windows.Input;
using Maps.Analytics.Plugin.Services;
using Maps.Plugins.Interfaces;
using Maps.Plugins.Interfaces.Services;
using Maps.Plugins.Interfaces.Services.AnalyticsService;
using Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider;
using Maps.Plugins.ViewModels;
using Maps.Plugins.Interfaces.Services.ViewLookupService;
using Maps.Common.Services;

namespace Maps.Analytics.Plugin.Controls.SetupTab.SetupDialog
{
    public class SetupDialogContentViewModel : ViewModelBase
    {
        #region Static ctor

        static SetupDialogContentViewModel()
        {
            AnalyticsServices.Get<IViewLookupService>().RegisterView<SetupDialogContentViewModel>(() =>
            {
                return new SetupDialogContentView();
            });
        }

        #endregion
        private IMicroscopeManager MicroscopeManager => AnalyticsServices.Get<IMicroscopeManager>();
        private ISelectionService SelectionService => AnalyticsServices.Get<ISelectionService>();

        /// <summary>
        /// This is null when there is no analytics service or no current provider.
        /// </summary>
        private IAnalyticsProviderService ProviderService =>
            MapsServices.GetService<IAnalyticsService>()?.Current?.ProviderService;

        public SetupDialogContentViewModel()
        {
            // Created without a can-execute check, so the command is always enabled.
            ToMicroscopeCommand = new MapsCommand(_ => ToMicroscope());
        }

        public ICommand ToMicroscopeCommand { get; private set; }

        private void ToMicroscope()
        {
            // The as-cast yields null when the selected layer is not a tile layer, and that null
            // is passed on as is.
            var tileLayer = SelectionService.CurrentLayer as ITileLayer;
            MicroscopeManager.ApplyTileSetDefinition(this, tileLayer);
        }

        public Plugins.Interfaces.Services.DialogFactoryService.Dialogs.MessageDialog.DialogIcon DialogIcon =>
            Plugins.Interfaces.Services.DialogFactoryService.Dialogs.MessageDialog.DialogIcon.Information;

        /// <summary>
        /// Dereferences ProviderService without a check, so reading this throws when no provider is
        /// current.
        /// </summary>
        public string FdiApplicationName => ProviderService.ProviderApplicationName;
    }
}
