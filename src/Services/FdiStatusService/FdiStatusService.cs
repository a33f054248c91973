/*
 * Reports the current FDI's connection as a ConnectedStatus plus a user-facing hint, and raises
 * events when either may have changed. The constructor attaches to the current FDI's health check
 * and subscribes to FdiChanged. The HealthCheck setter moves the StatusChanged and HintChanged
 * subscriptions from the old check to the new one, then raises both events. Status and hint are
 * worked out on every read from the IFdiService that AnalyticsServices resolves, and nothing is
 * cached.
 */
using System;
using Fdi.Interface.HealthCheck;
using Maps.Analytics.Plugin.Services.FdiService;
using Maps.Plugins.Interfaces.Services;

namespace Maps.Analytics.Plugin.Services.FdiStatusService
{
    public class FdiStatusService : IFdiStatusService
    {
        /// <summary>
        /// Resolved on every access, so it follows whatever IFdiService is registered at that
        /// moment.
        /// </summary>
        private IFdiService Fdi => AnalyticsServices.Get<IFdiService>();

        private IHealthCheck healthCheck;
        private IHealthCheck HealthCheck
        {
            set
            {
                // Assigning the same instance again does nothing, so a repeated FdiChanged with an
                // unchanged health check adds no duplicate handlers and raises no events.
                if (healthCheck != value)
                {
                    // The old check is unsubscribed first so that a discarded health check no
                    // longer raises events here.
                    if (healthCheck != null)
                    {
                        healthCheck.StatusChanged -= HealthCheck_StatusChanged;
                        healthCheck.HintChanged -= HealthCheck_HintChanged;
                    }

                    healthCheck = value;

                    if (healthCheck != null)
                    {
                        healthCheck.StatusChanged += HealthCheck_StatusChanged;
                        healthCheck.HintChanged += HealthCheck_HintChanged;
                    }

                    // Raised after every real swap, including a swap to or from null, because the
                    // status may differ.
                    ConnectedStatusChanged?.Invoke(this, EventArgs.Empty);
                    ConnectedStatusHintChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public FdiStatusService()
        {         
            // Fdi is dereferenced here, so an IFdiService must be registered before construction.
            // A null Fdi.Fdi gives a null health check.
            HealthCheck = Fdi.Fdi?.HealthCheck;
            Fdi.FdiChanged += Fdi_FdiChanged;
        }

        private void HealthCheck_StatusChanged(object sender, EventArgs e)
        {
            ConnectedStatusChanged?.Invoke(this, EventArgs.Empty);
        }

        private void HealthCheck_HintChanged(object sender, EventArgs e)
        {
            ConnectedStatusHintChanged?.Invoke(this, EventArgs.Empty);
        }

        private void Fdi_FdiChanged(object sender, EventArgs e)
        {
            HealthCheck = Fdi.Fdi?.HealthCheck;
        }

        public ConnectedStatus ConnectedStatus
        {
            get
            {                
                // Checked in order: a missing FDI or a NotActive health status gives NotActive,
                // Connected gives Connected, and any other health status gives Error.
                if (Fdi.Fdi == null || Fdi.Fdi.HealthCheck.Status == HealthStatus.NotActive)
                    return ConnectedStatus.NotActive;
                
                if (Fdi.Fdi.HealthCheck.Status == HealthStatus.Connected)
                    return ConnectedStatus.Connected;

                return ConnectedStatus.Error;
            }
        }
        public event EventHandler ConnectedStatusChanged;


        public string ConnectedStatusHint
        {
            get
            {                
                // Derived from ConnectedStatus. Connected names the provider's ApplicationName.
                // NotActive with no FDI asks the user to pick a provider, and otherwise passes on
                // the health hint.
                switch (ConnectedStatus)
                {
                    case ConnectedStatus.Connected:
                        return $"Connected to {Fdi.Fdi.About.ApplicationName} analytics provider";

                    case ConnectedStatus.NotActive:                        
                        if (Fdi.Fdi == null)
                            return "No Analytics provider selected. Open Settings => Analytics and select a provider";
                        return Fdi.Fdi.HealthCheck.Hint;                        

                    default:
                        // Fdi.Fdi cannot be null here, because a null FDI always maps to
                        // NotActive. So Error always has a health check whose hint can be
                        // appended.
                        return $"Failed to connect Analytics provider. {Fdi.Fdi.HealthCheck.Hint}";
                }
            }
        }
        public event EventHandler ConnectedStatusHintChanged;
    }
}
