/*
 * Holds pending settings for the FDI provider selection and the default additive opacity, seeded
 * from the live services at construction and pushed back to them by Apply. Setters mark the state
 * dirty and raise Changed through IsDirty, and changing the selection also raises
 * SelectedFdiDefinitionChanged. Apply clears the dirty flag first, opens the new provider only
 * when the selection differs by reference from the service's, then writes the opacity. If that
 * fails, it resets the selection to null and shows an error dialog.
 */
using System;
using Maps.Analytics.Plugin.Properties;
using Maps.Analytics.Plugin.Services.ConfigurationService;
using Maps.Analytics.Plugin.Services.FdiDiscoveryService.FdiDefinitionModel;
using Maps.Analytics.Plugin.Services.FdiService;
using Maps.Plugins.Interfaces;
using Maps.Plugins.Interfaces.Services.DialogFactoryService.Dialogs.MessageDialog;
using Maps.Plugins.Interfaces.Services.DialogService;
using Fdi.Interface.v1.Exceptions;

namespace Maps.Analytics.Plugin.Services.ApplySettingsService
{
    public class ApplySettingsService : IApplySettingsService
    {
        private const int FloatingPointComparaisonTolerance = 2;
        private Analytics.Plugin.Services.FdiDiscoveryService.FdiDefinitionModel.FdiDefinition selectedFdiDefinition;

        private double defaultAdditiveOpacity;
        private bool isDirty;
        private IDialogService dialogService => AnalyticsServices.GetService<IDialogService>();

        public ApplySettingsService()
        {
            // Both values come from services resolved through AnalyticsServices, so those must be
            // registered before construction; isDirty starts false.
            selectedFdiDefinition = fdi.SelectedFdiDefinition;
            defaultAdditiveOpacity = ConfigurationService.Configuration.DefaultAdditiveOpacity;
        }

        private IConfigurationService ConfigurationService =>
            Maps.Analytics.Plugin.Services.AnalyticsServices.GetService<IConfigurationService>();

        /// <summary>
        /// Resolved again on every access rather than cached.
        /// </summary>
        private IFdiService fdi => Maps.Analytics.Plugin.Services.AnalyticsServices.GetService<IFdiService>();

        public FdiDefinition SelectedFdiDefinition
        {
            get => selectedFdiDefinition;
            set
            {
                // A null selection counts as clean, which is how Apply's error path leaves the
                // service not dirty.
                if (value != null)
                {
                    Log.Info($"Selected fdi provider changed to {value.Id} {value.FdiPath}. Not applied.");
                    IsDirty = true;
                }
                else
                {
                    Log.Info($"Selected fdi provider is empty");
                    IsDirty = false;
                }

                selectedFdiDefinition = value;
                SelectedFdiDefinitionChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public event EventHandler SelectedFdiDefinitionChanged;
        public bool IsValid => true;

        public bool IsDirty
        {
            get => isDirty;
            private set
            {
                isDirty = value;
                Changed?.Invoke(this, EventArgs.Empty);
            }
        }

        public double DefaultAdditiveOpacity
        {
            get => defaultAdditiveOpacity;
            set
            {
                // Values equal within the tolerance leave state and events untouched, so setting
                // the same value again does not raise Changed.
                if (!Maps.Common.Types.Decimal.DoubleEqualsWithPrecision(value, defaultAdditiveOpacity, FloatingPointComparaisonTolerance))
                {
                    // IsDirty raises Changed before the new value is stored, so a handler reading
                    // DefaultAdditiveOpacity at that moment still sees the old value.
                    IsDirty = true;
                    defaultAdditiveOpacity = value;
                }
            }
        }

        public event EventHandler Changed;

        public ApplySettingsResult Apply()
        {
            Log.Info("Applying Settings");
            try
            {
                IsDirty = false;

                if (fdi.SelectedFdiDefinition != SelectedFdiDefinition)
                {
                    // If opening throws, the opacity write below is skipped.
                    fdi.OpenFdi(SelectedFdiDefinition);
                }

                ConfigurationService.Configuration.DefaultAdditiveOpacity = DefaultAdditiveOpacity;
            }
            catch (FdiConnectException fdiConnectException)
            {
                Log.Error("Failed to apply change when opening Fdi provider", fdiConnectException);
                SelectedFdiDefinition = null;
                dialogService.ShowMessage("Error opening Fdi provider", fdiConnectException.Message, ButtonPreset.Ok, DialogIcon.Error);
            }
            catch (Exception exception)
            {
                Log.Error("Failed to apply change when opening Fdi detector provider", exception);
                SelectedFdiDefinition = null;
                dialogService.ShowUnexpectedError("Error opening Fdi provider", exception);
            }

            // Also reached after either catch block, so callers get Ok whether or not an exception
            // was caught.
            return ApplySettingsResult.Ok;
        }
    }
}
