/*
 * Holds the single active analytics provider, builds the list of provider types on offer from
 * licenses and automation state, and turns the provider's health check into connection status and
 * hint events. The constructor fills that list, restores the saved choice through SelectFdi, and
 * then hooks up the health check. SelectFdi saves the choice, swaps the provider through the Fdi
 * setter (which disposes the old one), and rewires the health-check handlers. Status and hint
 * changes from the health check are raised again as this service's own events, so listeners only
 * need to subscribe here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fdi.Interface;
using Fdi.Interface.HealthCheck;
using Maps.Analytics.Plugin.Common;
using Maps.Analytics.Plugin.Services.ConfigurationService;
using Maps.Plugins.Interfaces.Services.AnalyticsService;
using Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider;
using Maps.Plugins.Services;
using Maps.Plugins.Services.Services.AutomationStateService;


namespace Maps.Analytics.Plugin.Services.FdiService
{
    public class FdiService : IFdiService, IAnalyticsProviderService
    {
        /// <summary>
        /// Backing field for Fdi; always write through the Fdi property so that the previous
        /// provider gets disposed.
        /// </summary>
        private IFdi fdi;
        /// <summary>
        /// Starts at the enum's default value; SelectFdi only acts when the requested type differs
        /// from this value.
        /// </summary>
        private FdiType currentFdiType;
        private List<FdiType> availableFdis = new List<FdiType>();
        /// <summary>
        /// The health check whose events are currently subscribed; SetHealthCheck keeps it in step
        /// with the provider so a replaced provider's handlers get detached.
        /// </summary>
        private IHealthCheck healthCheck;

        /// <summary>
        /// Both license properties query the license service afresh on every read, not just once.
        /// </summary>
        private bool IsMineralogyLicensed => AnalyticsServices.Get<Maps.Licensing.Interfaces.ILicenseService>()
                .GetLicense(Maps.Licensing.Interfaces.LicenseOptionName.Mineralogy)
                .IsActivated;

        private bool IsAnalyticsLicensed => AnalyticsServices.Get<Maps.Licensing.Interfaces.ILicenseService>()
            .GetLicense(Maps.Licensing.Interfaces.LicenseOptionName.Analytics)
            .IsActivated;

        private IConfigurationService Configuration => AnalyticsServices.Get<IConfigurationService>();
        private IFdiProviderFactory fdiProviderFactory => AnalyticsServices.Get<IFdiProviderFactory>();
        private IAutomationStateService automationStateService => AnalyticsServices.Get<IAutomationStateService>();
        public FdiType CurrentFdiType => currentFdiType;
        public List<FdiType> AvailableFdiTypes => availableFdis;
        /// <summary>
        /// These members forward to the current provider and assume one is selected; with Fdi null
        /// they throw.
        /// </summary>
        public string ProviderApplicationName => Fdi.About.ApplicationName;
        public bool HasDatasetParameters => Fdi.HasDatasetParameters;
        public bool IsQueuingSupported => Fdi.IsQueuingSupported;
        public bool IsDatasetCloningSupported => Fdi.IsDatasetCloningSupported;
        public event EventHandler ProviderChanged;
        public event EventHandler ConnectedStatusChanged;
        public event EventHandler ConnectedStatusHintChanged;

        /// <summary>
        /// Health status maps to connection state as follows: Active becomes Connecting, Inactive
        /// becomes Connected, anything else becomes Disconnected.
        /// </summary>
        public ConnectedStatus ConnectedStatus
        {
            get
            {
                // With no provider there is no health check to read, so this case must be tested
                // first.
                if (Fdi == null)
                {
                    return ConnectedStatus.Disabled;
                }

                if (Fdi.HealthCheck.Status == HealthStatus.Active)
                {
                    return ConnectedStatus.Connecting;
                }

                if (Fdi.HealthCheck.Status == HealthStatus.Inactive)
                {
                    return ConnectedStatus.Connected;
                }

                return ConnectedStatus.Disconnected;
            }
        }

        public string ConnectedStatusHint
        {
            get
            {
                // Only Disabled avoids touching Fdi, so every other case relies on Fdi being
                // non-null.
                switch (ConnectedStatus)
                {
                    case ConnectedStatus.Connected:
                        return "Connected to " + Fdi.About.ApplicationName + " analytics provider";
                    case ConnectedStatus.Disabled:
                        return "No Analytics provider selected. Open Settings => Analytics and select a provider";
                    case ConnectedStatus.Connecting:
                        return Fdi.HealthCheck.Hint;
                    default:
                        return "Failed to connect Analytics provider. " + Fdi.HealthCheck.Hint;
                }
            }
        }

        public IFdi Fdi
        {
            get => fdi;
            // The outgoing provider is disposed before the new value is stored; null is allowed
            // both as the old and the new value.
            private set
            {
                fdi?.Dispose();
                fdi = value;
            }
        }

        public FdiService()
        {
            // The list must be built before restoring, because the restore only accepts a saved
            // type that appears in it.
            DetermineAvailableFdiProviders();
            // If SelectFdi fails here, its exception leaves the constructor after the saved choice
            // has been reset to None.
            RestorePreviousFdiSelection();
            SetHealthCheck(Fdi?.HealthCheck);
        }

        public void SelectFdi(FdiType newFdiType)
        {
            try
            {
                // Selecting the type that is already current does nothing: the provider is not
                // recreated and ProviderChanged is not raised.
                if (newFdiType != currentFdiType)
                {
                    Log.Info(string.Format("Selecting Fdi: {0}", newFdiType));

                    // The choice is saved before the provider is built, so a failing Create would
                    // leave it saved; the catch block then resets it to None.
                    Configuration.Configuration.SelectedFdi = newFdiType;
                    Fdi = fdiProviderFactory.Create(newFdiType);
                    currentFdiType = newFdiType;
                    // Raised only after both the provider and the type are updated, so handlers
                    // see the new state.
                    ProviderChanged?.Invoke(this, EventArgs.Empty);
                }
            }
            catch (Exception ex)
            {
                // Any failure, including the factory's exception for an unsupported type, resets
                // the saved choice, the type and the provider to None, notifies listeners and
                // rethrows to the caller.
                Log.Error("Failed to select " + newFdiType, ex);

                Configuration.Configuration.SelectedFdi = FdiType.None;
                currentFdiType = FdiType.None;
                Fdi = null;
                ProviderChanged?.Invoke(this, EventArgs.Empty);
                throw;
            }
            // Runs on every successful call, even when nothing changed; SetHealthCheck ignores an
            // unchanged health check, so no events fire in that case.
            SetHealthCheck(Fdi?.HealthCheck);
        }

        /// <summary>
        /// Disposes and drops the provider only; currentFdiType, the saved selection and the
        /// health-check subscription are left as they are, and ConnectedStatus then reads Disabled.
        /// </summary>
        public void CloseFdi()
        {
            Fdi = null;
        }

        private void DetermineAvailableFdiProviders()
        {
            // None is always offered. Bruker requires the Mineralogy license, Velox the Analytics
            // license, and Simulator is added only during automation runs.
            availableFdis.Add(FdiType.None);

            if (IsMineralogyLicensed)
            {
                availableFdis.Add(FdiType.Bruker);
            }

            if (IsAnalyticsLicensed)
            {
                availableFdis.Add(FdiType.Velox);
            }

            bool isSimulatorLicensed = false;
            if (automationStateService.IsThisAnAutomationRun || isSimulatorLicensed)
            {
                availableFdis.Add(FdiType.Simulator);
            }
        }

        private void RestorePreviousFdiSelection()
        {
            // The type saved by an earlier SelectFdi call.
            FdiType previousSelection = Configuration.Configuration.SelectedFdi;

            // A saved type whose license has since lapsed is not in the list, so the service falls
            // back to None.
            if (availableFdis.Contains(previousSelection))
            {
                SelectFdi(previousSelection);
            }
            else
            {
                SelectFdi(FdiType.None);
            }
        }

        /// <summary>
        /// Detaches from the old health check before attaching to the new one, so a replaced
        /// provider no longer drives this service's events. Both change events fire once for each
        /// real change, including a change to or from null.
        /// </summary>
        private void SetHealthCheck(IHealthCheck newHealthCheck)
        {
            if (healthCheck != newHealthCheck)
            {
                if (healthCheck != null)
                {
                    healthCheck.StatusChanged -= HealthCheck_StatusChanged;
                    healthCheck.HintChanged -= HealthCheck_HintChanged;
                }

                healthCheck = newHealthCheck;

                if (healthCheck != null)
                {
                    healthCheck.StatusChanged += HealthCheck_StatusChanged;
                    healthCheck.HintChanged += HealthCheck_HintChanged;
                }
                ConnectedStatusChanged?.Invoke(this, EventArgs.Empty);
                ConnectedStatusHintChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Raised again with this service as the sender, so listeners never see the health-check
        /// object itself.
        /// </summary>
        private void HealthCheck_StatusChanged(object sender, EventArgs e)
        {
            ConnectedStatusChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Same forwarding as for status, applied to hint changes.
        /// </summary>
        private void HealthCheck_HintChanged(object sender, EventArgs e)
        {
            ConnectedStatusHintChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
