/*
 * Holds the analytics page's pending settings: provider type, aspect ratio, default additive
 * opacity and tile-set export location. ImportSettings loads them from the configuration and the
 * FDI and Velox services, then clears the dirty flag. Setters mark the settings dirty, and Apply
 * pushes them to those services and the configuration only while they are dirty.
 * AreSettingsChanged fires on every assignment of the dirty flag. IsValid checks the export
 * location only for the Bruker provider.
 */
using System;
using System.Collections.Generic;
using Maps.Analytics.Plugin.PublicServices.AnalyticsProvider;
using Maps.Analytics.Plugin.Services;
using Maps.Analytics.Plugin.Services.ConfigurationService;
using Maps.Analytics.Plugin.Services.FdiService;
using Maps.Analytics.Plugin.Services.MineralogyTileSetExportService;
using Maps.Analytics.Plugin.Services.VeloxService;
using Maps.Analytics.Velox.Interface.Exceptions;
using Maps.Common.Services;
using Maps.Common.Types;
using Maps.Licensing.Interfaces;
using Maps.Plugins;
using Maps.Plugins.Interfaces;
using Maps.Plugins.Interfaces.Services.AnalyticsService;
using MessageDialog = Maps.Plugins.Interfaces.Services.DialogFactoryService.Dialogs.MessageDialog;
using Maps.Plugins.Interfaces.Services.DialogService;
using Maps.Plugins.Services;
using Maps.Plugins.ViewModels.Interfaces;
using Fdi.Interface.Exceptions;

namespace Maps.Analytics.Plugin.Common.Settings
{
	public class AnalyticsSettings : ISettings
	{
		private const int FloatingPointComparaisonTolerance = 2;
		private double defaultAdditiveOpacity;
		private string mineralogyTileSetExportLocation;
		private bool isDirty;
		public List<AnalyticsProviderType> AvailableAnalyticsProviderTypes { get; } = new List<AnalyticsProviderType>();
		public event EventHandler AreSettingsChanged;

		private IDialogService DialogService => AnalyticsServices.Get<IDialogService>();
		private IMineralogyTileSetExportService mineralogyTileSetExportService => AnalyticsServices.Get<IMineralogyTileSetExportService>();
		private IConfigurationService configurationService => AnalyticsServices.Get<IConfigurationService>();
		private IFdiService fdiService => AnalyticsServices.Get<IFdiService>();
		private IVeloxService veloxService => AnalyticsServices.Get<IVeloxService>();
		private IAnalyticsService analyticsService => MapsServices.GetService<IAnalyticsService>();
		private IFdiAnalyticsProvider fdiAnalyticsProvider => AnalyticsServices.Get<IFdiAnalyticsProvider>();
		private IVeloxAnalyticsProvider veloxAnalyticsProvider => AnalyticsServices.Get<IVeloxAnalyticsProvider>();

		/// <summary>
		/// Resolves the license service on every read, so IsValid follows the current license
		/// state.
		/// </summary>
		private bool IsLicensedForMineralogy => AnalyticsServices.Get<ILicenseService>().GetLicense(LicenseOptionName.Mineralogy).IsActivated;

		private string selectedAspectRatio;
		/// <summary>
		/// Every assignment marks the settings dirty, even with an unchanged value, and only logs;
		/// the provider itself changes on Apply.
		/// </summary>
		public AnalyticsProviderType SelectedAnalyticsProviderType
		{
			get => selectedAnalyticsProviderType;
			set
			{
				selectedAnalyticsProviderType = value;
				Log.Info($"Selected analytics provider changed to {selectedAnalyticsProviderType}. Not applied yet.");
				IsDirty = true;
			}
		}
		private AnalyticsProviderType selectedAnalyticsProviderType;

		public string SelectedAspectRatio
		{
			// Until a value is set or imported, the configured ratio is returned.
			get => selectedAspectRatio ?? configurationService.Configuration.AspectRatio;
			set
			{
				selectedAspectRatio = value;
				Log.Info("selectedAspectRatio changed to " + selectedAspectRatio + ". Not applied yet.");
				IsDirty = true;
			}
		}

		public double DefaultAdditiveOpacity
		{
			get => defaultAdditiveOpacity;
			set
			{
				// A new value that compares equal to the current one at this precision leaves both
				// the value and the dirty flag unchanged.
				if (!Maps.Common.Types.Decimal.DoubleEqualsWithPrecision(value, defaultAdditiveOpacity, FloatingPointComparaisonTolerance))
				{
					defaultAdditiveOpacity = value;
					IsDirty = true;
				}
			}
		}

		public string MineralogyTileSetExportLocation
		{
			get => mineralogyTileSetExportLocation;
			set
			{
				// Only a real change marks the settings dirty, unlike the provider and
				// aspect-ratio setters.
				if (mineralogyTileSetExportLocation != value)
				{
					mineralogyTileSetExportLocation = value;
					IsDirty = true;
				}
			}
		}

		/// <summary>
		/// Recomputed on every read.
		/// </summary>
		public bool IsValid => Validate();

		public bool IsDirty
		{
			get => isDirty;
			// Raises AreSettingsChanged on every assignment, including setting false when it is
			// already false.
			private set
			{
				isDirty = value;
				AreSettingsChanged?.Invoke(this, EventArgs.Empty);
			}
		}

		public ApplySettingsResult Apply()
		{
			Log.Info("Applying Settings");

			try
			{
				// With nothing dirty, no service is touched.
				if (!isDirty)
				{
			    	return ApplySettingsResult.Success;
				}
				// The FDI is switched first. For Velox the Velox service is then connected; for
				// any other type it is closed and the configuration's Velox flag is cleared.
				fdiService.SelectFdi(selectedAnalyticsProviderType.ToFdiType());
				if (selectedAnalyticsProviderType == AnalyticsProviderType.Velox)
				{
					veloxService.Connect();
				}
				else
				{
					veloxService.Close();
					configurationService.Configuration.IsVeloxSelected = false;
				}

				// The provider follows the configuration flag, not the selection. After the else
				// branch the flag is false; after Connect it holds whatever the Velox service
				// left.
				if (configurationService.Configuration.IsVeloxSelected)
				{
					analyticsService.SetAnalyticsProvider(veloxAnalyticsProvider);
				}
				else
				{
					analyticsService.SetAnalyticsProvider(fdiAnalyticsProvider);
				}
				// Configuration values are written only after the provider switch succeeds. An
				// exception above skips them and leaves IsDirty true, so a later Apply tries
				// again.
				configurationService.Configuration.DefaultAdditiveOpacity = defaultAdditiveOpacity;
				configurationService.Configuration.MineralogyTileSetExportLocation = mineralogyTileSetExportLocation;
				configurationService.Configuration.AspectRatio = SelectedAspectRatio;
				IsDirty = false;
			}
			catch (FdiConnectException exception)
			{
				Log.Error("Failed to apply change when opening Fdi provider", exception);
				fdiService.SelectFdi(FdiType.None);
				DialogService.ShowMessage("Error opening Fdi provider", exception.Message, MessageDialog.ButtonPreset.Ok, MessageDialog.DialogIcon.Error);
			}
			catch (VeloxConnectionException exception)
			{
				Log.Error("Failed to apply change when opening Velox provider", exception);
				veloxService.Close();
				DialogService.ShowMessage("Error opening Velox provider", exception.Message, MessageDialog.ButtonPreset.Ok, MessageDialog.DialogIcon.Error);
			}
			catch (Exception e)
			{
				Log.Error("Failed to apply change when opening Fdi detector provider", e);
				fdiService.SelectFdi(FdiType.None);
				veloxService.Close();
				DialogService.ShowUnexpectedError("Error opening Fdi provider", e, true);
			}
			// Also reached after every catch, so callers get Success even when applying failed.
			return ApplySettingsResult.Success;
		}

		public void ImportSettings()
		{
			AvailableAnalyticsProviderTypes.Clear();
			foreach (var availableFdiType in fdiService.AvailableFdiTypes)
			{
				var converted = availableFdiType.ToAnalyticsProviderType();
				// Several FDI types may convert to the same provider type; the Contains check
				// keeps one entry for each.
				if (!AvailableAnalyticsProviderTypes.Contains(converted))
				{
					AvailableAnalyticsProviderTypes.Add(converted);
				}
			}

			// Velox is added once, whether the Velox FDI already offered it or not.
			if (veloxService.IsVeloxAvailable && !AvailableAnalyticsProviderTypes.Contains(AnalyticsProviderType.Velox)) AvailableAnalyticsProviderTypes.Add(AnalyticsProviderType.Velox);

			// Velox is selected if either the configuration flag or the current FDI type says so.
			if (configurationService.Configuration.IsVeloxSelected || fdiService.CurrentFdiType == FdiType.Velox)
			{
				// Goes through the property, so it logs and sets IsDirty to true until the reset
				// below.
				SelectedAnalyticsProviderType = AnalyticsProviderType.Velox;
			}
			else
			{
				SelectedAnalyticsProviderType = fdiService.CurrentFdiType.ToAnalyticsProviderType();
			}
			AvailableAnalyticsProvidersChanged?.Invoke(this, EventArgs.Empty);
			// The backing fields are written directly so that these loads do not mark the settings
			// dirty.
			defaultAdditiveOpacity = configurationService.Configuration.DefaultAdditiveOpacity;
			selectedAspectRatio = configurationService.Configuration.AspectRatio;
			mineralogyTileSetExportLocation = configurationService.Configuration.MineralogyTileSetExportLocation;
			IsDirty = false;
			// Fires again after IsDirty = false has already raised it, so listeners see the event
			// several times per import.
			AreSettingsChanged?.Invoke(this, EventArgs.Empty);
		}

		public event EventHandler AvailableAnalyticsProvidersChanged;

		public void RefreshSettings()
		{
		}

		private bool Validate()
		{
			// Returns true without a mineralogy license, for None, and for any provider except
			// Bruker. Only Bruker requires a valid tile-set export directory.
			if (!IsLicensedForMineralogy) return true;

			if (SelectedAnalyticsProviderType == AnalyticsProviderType.None) return true;

			if (SelectedAnalyticsProviderType != AnalyticsProviderType.Bruker) return true;

			return mineralogyTileSetExportService.IsDirectoryValidExportLocation(MineralogyTileSetExportLocation);
		}
	}
}
