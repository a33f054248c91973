/*
 * Exposes AnalyticsSettings to the settings view: aspect ratio, analytics provider type, default
 * additive opacity and the mineralogy tile set export location, each read from and written
 * directly to the settings object. The provider list is filled once the settings report their
 * available providers. AreSettingsChanged re-raises the property notifications so the view reloads
 * values changed elsewhere. The export location is chosen through a directory prompt that repeats
 * until a writable location is picked or the prompt is cancelled. The location is flagged invalid
 * only while a mineralogy license is active.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Maps.Analytics.Plugin.Common;
using Maps.Analytics.Plugin.Common.Settings;
using Maps.Analytics.Plugin.Services;
using Maps.Analytics.Plugin.Services.ConfigurationService;
using Maps.Analytics.Plugin.Services.MineralogyTileSetExportService;
using Maps.Common.Types;
using Maps.Licensing.Interfaces;
using Maps.Plugins.Interfaces.Services.DialogService;
using Maps.Plugins.ViewModels;
using Result = Maps.Plugins.Interfaces.Services.DialogFactoryService.Dialogs.MessageDialog.Result;
using ButtonPreset = Maps.Plugins.Interfaces.Services.DialogFactoryService.Dialogs.MessageDialog.ButtonPreset;
using DialogIcon = Maps.Plugins.Interfaces.Services.DialogFactoryService.Dialogs.MessageDialog.DialogIcon;

using static Maps.Common.Types.Decimal;

namespace Maps.Analytics.Plugin.Controls.SettingsTab
{
    public class AnalyticsSettingsViewModel : ViewModelBase
    {
        private readonly AnalyticsSettings settings;
        public ICommand SelectMineralogyTileSetExportLocationCommand { get; }
        /// <summary>
        /// Fixed choices; SelectedAspectRatio stores the chosen string as it is.
        /// </summary>
        public List<string> AvailableAspectRatios { get; } = new List<string>{ "8:7", "3:2" };
        public ObservableCollection<AnalyticsProviderType> AvailableAnalyticsProviderTypes { get; }
        /// <summary>
        /// Passed as the precision argument to DoubleEqualsWithPrecision when comparing opacity
        /// values.
        /// </summary>
        private const int FloatingPointComparisonTolerance = 2;

        private static IDialogService DialogService => AnalyticsServices.Get<IDialogService>();
        private static IConfigurationService ConfigurationService => AnalyticsServices.Get<IConfigurationService>();
        private static IMineralogyTileSetExportService MineralogyTileSetExportService => AnalyticsServices.Get<IMineralogyTileSetExportService>();

        public string SelectedAspectRatio
        {
            get => settings.SelectedAspectRatio;
            set
            {
                if (settings.SelectedAspectRatio != value)
                {
                    settings.SelectedAspectRatio = value;
                    OnPropertyChanged(nameof(SelectedAspectRatio));
                }
            }
        }

        public AnalyticsProviderType SelectedAnalyticsProviderType
        {
            get => settings.SelectedAnalyticsProviderType;
            set
            {
                // Compares through the getter, so the test is against the value stored in
                // settings.
                if (SelectedAnalyticsProviderType != value)
                {
                    settings.SelectedAnalyticsProviderType = value;
                    OnPropertyChanged(nameof(SelectedAnalyticsProviderType));
                }
            }
        }

        public double DefaultAdditiveOpacity
        {
            get => settings.DefaultAdditiveOpacity;
            set
            {
                // Values that compare equal at this precision are dropped. No notification is
                // raised here; the bound view re-reads the value through RefreshUI.
                if (!DoubleEqualsWithPrecision(settings.DefaultAdditiveOpacity, value, FloatingPointComparisonTolerance))
                {
                    settings.DefaultAdditiveOpacity = value;
                }
            }
        }

        public string MineralogyTileSetExportLocation
        {
            get => settings.MineralogyTileSetExportLocation;
            set
            {
                if (settings.MineralogyTileSetExportLocation != value)
                {
                    settings.MineralogyTileSetExportLocation = value;
                    OnPropertyChanged(nameof(MineralogyTileSetExportLocation));
                    // Validity depends on the location, so its notification is raised together
                    // with the location's.
                    OnPropertyChanged(nameof(MineralogyExportLocationIsInValid));
                }
            }
        }

        /// <summary>
        /// The license is queried anew on each read.
        /// </summary>
        private bool IsLicensedForMineralogy => AnalyticsServices.Get<ILicenseService>()
            .GetLicense(LicenseOptionName.MineralogyAnalysis).IsActivated;

        /// <summary>
        /// True only when mineralogy is licensed and the service rejects the directory; without a
        /// license the location is never reported invalid.
        /// </summary>
        public bool MineralogyExportLocationIsInValid =>
            IsLicensedForMineralogy && !MineralogyTileSetExportService.IsDirectoryValidExportLocation(MineralogyTileSetExportLocation);

        public bool BrukerProviderSelected =>
            SelectedAnalyticsProviderType == AnalyticsProviderType.Bruker;


        /// <summary>
        /// AvailableAnalyticsProviderTypes starts empty and is filled when
        /// AvailableAnalyticsProvidersChanged fires. The configuration handler is attached only
        /// under an active license.
        /// </summary>
        public AnalyticsSettingsViewModel(AnalyticsSettings settings)
        {
            this.settings = settings;
            SelectMineralogyTileSetExportLocationCommand = new MapsCommand(_ => SelectMineralogyTileSetExportLocation());
            AvailableAnalyticsProviderTypes = new ObservableCollection<AnalyticsProviderType>();
            settings.AvailableAnalyticsProvidersChanged += Settings_AvailableAnalyticsProvidersChanged;
            settings.AreSettingsChanged += RefreshUI;

            if (IsLicensedForMineralogy)
            {
                ConfigurationService.Configuration.MineralogyTileSetExportLocationChanged += Configuration_MineralogyTileSetExportLocationChanged;
            }
        }

        protected override void OnDispose(bool disposing)
        {
            if (disposing)
            {
                // Mirrors the constructor, which attached this handler only when the license was
                // active.
                if (IsLicensedForMineralogy)
                {
                    ConfigurationService.Configuration.MineralogyTileSetExportLocationChanged -= Configuration_MineralogyTileSetExportLocationChanged;
                }

                settings.AreSettingsChanged -= RefreshUI;
                settings.AvailableAnalyticsProvidersChanged -= Settings_AvailableAnalyticsProvidersChanged;
            }
            base.OnDispose(disposing);
        }

        private void Settings_AvailableAnalyticsProvidersChanged(object sender, EventArgs e)
        {
            // The list is filled only while it is empty, so later notifications leave a filled
            // list unchanged. Re-raising SelectedAnalyticsProviderType lets the bound selector
            // show the stored value once that value is in the list.
            if (AvailableAnalyticsProviderTypes.Count == 0)
            {
                foreach (AnalyticsProviderType providerType in settings.AvailableAnalyticsProviderTypes)
                {
                    AvailableAnalyticsProviderTypes.Add(providerType);
                }
                OnPropertyChanged(nameof(SelectedAnalyticsProviderType));
            }
        }

        private void Configuration_MineralogyTileSetExportLocationChanged(object sender, EventArgs e)
        {
            OnPropertyChanged(nameof(MineralogyExportLocationIsInValid));
        }

        /// <summary>
        /// Re-raises the settings-derived properties so bindings re-read values that other code
        /// changed in settings.
        /// </summary>
        private void RefreshUI(object sender, EventArgs e)
        {
            OnPropertyChanged(nameof(SelectedAnalyticsProviderType));
            OnPropertyChanged(nameof(DefaultAdditiveOpacity));
            OnPropertyChanged(nameof(MineralogyTileSetExportLocation));
            OnPropertyChanged(nameof(MineralogyExportLocationIsInValid));
            OnPropertyChanged(nameof(BrukerProviderSelected));
        }

        private void SelectMineralogyTileSetExportLocation()
        {
            // The prompt opens at the configured location, or at an empty default when none is
            // set.
            string defaultLocation = "";
            if (!string.IsNullOrEmpty(ConfigurationService.Configuration.MineralogyTileSetExportLocation))
            {
                defaultLocation = ConfigurationService.Configuration.MineralogyTileSetExportLocation;
            }

            // A cancelled prompt ends without any change. A writable path is stored and ends the
            // method. An invalid path shows a warning, then the prompt opens again at the same
            // default location.
            while (true)
            {
                var promptForDirResults = DialogService.PromptForDirectory(
                    defaultLocation,
                    "Mineralogy Tile Set Export Location",
                    true,
                    Environment.SpecialFolder.MyComputer);

                if (promptForDirResults.Result != Result.Ok)
                {
                    break;
                }

                string newLocation = promptForDirResults.SelectedPath;

                if (MineralogyTileSetExportService.IsDirectoryValidExportLocation(newLocation))
                {
                    // Assigning through the property writes the settings and raises both the
                    // location and validity notifications.
                    MineralogyTileSetExportLocation = newLocation;
                    return;
                }

                DialogService.ShowMessage(
                    "Invalid Export Location",
                    $"Maps does not have write access to the location {newLocation}. " +
                    "Write permission are required to export a tile set. Please update permissions for this location or choose a different export location.",
                    ButtonPreset.Ok,
                    DialogIcon.Warning);
            }
        }
    }
}
