using System;
using Fdi.Interface;
using Maps.Analytics.Plugin.Services;
using Maps.Analytics.Plugin.Services.FdiService;
using Maps.Common.Services;
using Maps.Plugins.Interfaces.Services.AnalyticsService;
using Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider;
using Maps.Plugins.ViewModels;
using System.Windows;

namespace Maps.Analytics.Plugin.Controls.StatusBarItem
{
    public class StatusBarItemViewModel : ViewModelBase
    {
        private Window simulatorSettingsWindow;
        private bool isFdiSettingsWindowOpened;
        private IAnalyticsProviderService AnalyticsProviderService 
            => MapsServices.GetService<IAnalyticsService>()?.Current?.ProviderService;
        public StatusBarItemViewModel()
        {
            if (AnalyticsProviderService != null)
            {
                AnalyticsProviderService.ConnectedStatusChanged += ProviderService_ConnectedStatusChanged;
                AnalyticsProviderService.ConnectedStatusHintChanged += ProviderService_ConnectedStatusHintChanged;
                AnalyticsProviderService.ProviderChanged += ProviderService_ProviderChanged;
            }
            ShowSimulatorDialog = new MapsCommand(_ => SetupFdi(), CanSetupFdi);
        }

        protected override void OnDispose(bool disposing)
        {
            if (disposing)
            {
                if(simulatorSettingsWindow != null)
                {
                    simulatorSettingsWindow.Closed -= SimulatorSettingsWindow_Closed;
                    simulatorSettingsWindow.Loaded -= SimulatorSettingsWindow_Loaded;
                }

                if (AnalyticsProviderService != null)
                {
                    AnalyticsProviderService.ConnectedStatusChanged -= ProviderService_ConnectedStatusChanged;
                    AnalyticsProviderService.ConnectedStatusHintChanged -= ProviderService_ConnectedStatusHintChanged;
                    AnalyticsProviderService.ProviderChanged -= ProviderService_ProviderChanged;
                }
            }
            base.OnDispose(disposing);
        }

        private void ProviderService_ProviderChanged(object sender, EventArgs e)
        {
            ShowSimulatorDialog.RaiseCanExecuteChanged();
        }

        private void SimulatorSettingsWindow_Loaded(object sender, RoutedEventArgs e)
        {
            isFdiSettingsWindowOpened = true;
            simulatorSettingsWindow.Loaded -= SimulatorSettingsWindow_Loaded;
            ShowSimulatorDialog.RaiseCanExecuteChanged();
        }

        private void SimulatorSettingsWindow_Closed(object sender, EventArgs e)
        {
            isFdiSettingsWindowOpened = false;
            simulatorSettingsWindow.Closed -= SimulatorSettingsWindow_Closed;
            ShowSimulatorDialog.RaiseCanExecuteChanged();
        }


        #if DEBUG
           public bool IsDebug => true;
        #endif
        #if !DEBUG
            public bool IsDebug => false;
        #endif

        private bool CanSetupFdi() => AnalyticsProviderService is IFdiService { Fdi: ISimulatorSettingsWindowProvider } && !isFdiSettingsWindowOpened;

        private void SetupFdi()
        {
            if (AnalyticsProviderService is IFdiService fdiService)
            {
                simulatorSettingsWindow = ((ISimulatorSettingsWindowProvider)fdiService.Fdi).GetSettingsWindow();
                simulatorSettingsWindow.Closed += SimulatorSettingsWindow_Closed;
                simulatorSettingsWindow.Loaded += SimulatorSettingsWindow_Loaded;
                simulatorSettingsWindow.Show();
            }
        }

        public Plugins.Interfaces.IMapsCommand ShowSimulatorDialog { get; }

        private void ProviderService_ConnectedStatusHintChanged(object sender, EventArgs e)
        {
            OnPropertyChanged(nameof(ConnectedStatusHint));
        }

        private void ProviderService_ConnectedStatusChanged(object sender, EventArgs e)
        {
            OnPropertyChanged(nameof(ConnectedStatus));
            OnPropertyChanged(nameof(ConnectedStatusHint));
        }

        public string ConnectedStatusHint
        {
            get
            {
                return AnalyticsProviderService?.ConnectedStatusHint;
            }
        }

        public ConnectedStatus ConnectedStatus
        {
            get
            {
                return AnalyticsProviderService?.ConnectedStatus ?? ConnectedStatus.Disabled;
            }
        }
    }
}
