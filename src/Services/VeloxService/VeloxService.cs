using Maps.Analytics.Velox;
using Maps.Analytics.Velox.Interface;
using Maps.Analytics.Velox.Interface.Dataset;
using Maps.Licensing.Interfaces;
using Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider;
using Maps.Plugins.Services;
using System;
using System.Collections.ObjectModel;
using ConnectedStatus = Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.ConnectedStatus;

namespace Maps.Analytics.Plugin.Services.VeloxService
{
    /// <summary>
    /// Provides centralized access to Velox analytics.
    /// </summary>
    public class VeloxService : IVeloxService, IAnalyticsProviderService
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="VeloxService" /> class.
        /// </summary>
        public VeloxService()
        {
            // Connecting from the constructor resolves the configuration and license services, so
            // both must already be registered before this service is created.
            RestorePreviousSession();
        }

        /// <summary>
        /// A public field, not a property; nothing in this class fills or reads it.
        /// </summary>
        public ObservableCollection<IVeloxDataset> Datasets = new ObservableCollection<IVeloxDataset>();

        /// <summary>
        /// Gets the configuration manager
        /// </summary>
        private ConfigurationService.IConfigurationService Configuration => AnalyticsServices.Get<ConfigurationService.IConfigurationService>();

        /// <summary>
        /// The <see cref="VeloxManager" /> instance.
        /// </summary>
        private IVeloxManager veloxManager;

        /// <summary>
        /// Gets the analytic service provider application name.
        /// </summary>
        public string ProviderApplicationName => "Velox";

        /// <summary>
        /// Gets a value indicating whether can provide dataset parameters.
        /// </summary>
        public bool HasDatasetParameters => VeloxManager?.HasDatasetParameters == true;

        /// <summary>
        /// Gets a value indicating whether can provide queueing. Will be used to provide a queue service feature.
        /// </summary>
        public bool IsQueuingSupported => VeloxManager?.IsQueuingSupported == true;

        /// <summary>
        /// Gets a value indicating whether can provide cloning a dataset with a given id.
        /// </summary>
        public bool IsDatasetCloningSupported => VeloxManager?.IsDatasetCloningSupported == true;

        /// <summary>
        /// Test if the Velox reporting license is activated.
        /// </summary>
        public bool IsVeloxAvailable => AnalyticsServices.Get<ILicenseService>().GetLicense(LicenseOptionName.VeloxReporting).IsActivated;

        /// <summary>
        /// Gets a value indicating whether connected to the Analytics API. Being active means having a working connection.
        /// </summary>
        public bool IsActive => VeloxManager?.HealthCheck != null;

        /// <summary>
        /// Gets access to the Velox analytics.
        /// </summary>
        public IVeloxManager VeloxManager
        {
            get => veloxManager;
            private set
            {
                // Replacing the manager disposes the old one, so setting null in Close releases
                // the connection; assigning the same instance again is a no-op and does not
                // dispose it.
                if (!ReferenceEquals(value, veloxManager))
                {
                    veloxManager?.Dispose();
                    veloxManager = value;
                }
            }
        }

        /// <summary>
        /// Test if connected to the Analytics provider.
        /// </summary>
        public ConnectedStatus ConnectedStatus
        {
            get
            {
                // A missing manager or health check counts as Disabled, not Disconnected, so the hint
                // tells the user to choose a provider.
                if (VeloxManager?.HealthCheck == null)
                {
                    return ConnectedStatus.Disabled;
                }

                if (VeloxManager?.HealthCheck.Status == Velox.Interface.HealthCheck.HealthStatus.Healthy)
                {
                    return ConnectedStatus.Connected;
                }

                if (VeloxManager?.HealthCheck.Status == Velox.Interface.HealthCheck.HealthStatus.Unknown)
                {
                    return ConnectedStatus.Connecting;
                }

                // Any health status other than Healthy or Unknown is reported as Disconnected.
                return ConnectedStatus.Disconnected;
            }
        }

        /// <summary>
        /// Gets a hint to the cause of connection or other issues.
        /// </summary>
        public string ConnectedStatusHint
        {
            get
            {
                switch (ConnectedStatus)
                {
                    case ConnectedStatus.Connected:
                        return $"Connected to {ProviderApplicationName} analytics provider";

                    case ConnectedStatus.Disabled:
                        return "No Analytics provider selected. Open Settings => Analytics and select a provider";

                    case ConnectedStatus.Connecting:
                        // The provider's own hint is shown as is; it may be null.
                        return VeloxManager?.HealthCheck.Hint;

                    default:
                        return $"Failed to connect Analytics provider. {VeloxManager?.HealthCheck.Hint}";
                }
            }
        }

        /// <summary>
        /// Invoked when <see cref="IAnalyticsProviderService.ProviderApplicationName" />,
        /// <see cref="IAnalyticsProviderService.HasDatasetParameters" />, <see cref="IAnalyticsProviderService.IsQueuingSupported" />,
        /// <see cref="IAnalyticsProviderService.IsDatasetCloningSupported" /> or <see cref="IAnalyticsProviderService.IsVeloxAvailable" /> has
        /// changed.
        /// </summary>
        public event EventHandler ProviderChanged;

        /// <summary>
        /// Invoked when <see cref="IAnalyticsProviderService.ConnectedStatus" /> changes.
        /// </summary>
        public event EventHandler ConnectedStatusChanged;

        /// <summary>
        /// Invoked when <see cref="IAnalyticsProviderService.ConnectedStatusHint" /> changes.
        /// </summary>
        public event EventHandler ConnectedStatusHintChanged;

        /// <summary>
        /// Connect to Velox analytics provider.
        /// </summary>
        public void Connect()
        {
            // Connect is idempotent: an existing manager is kept and no events are raised.
            if (VeloxManager != null)
            {
                return;
            }

            try
            {
                Log.Info("Connecting to Velox");
                // The selection is stored before connecting so that it persists through
                // Configuration.Changed; the catch block reverts it if the connection fails.
                Configuration.Configuration.IsVeloxSelected = true;
                ConnectToVelox();
                ProviderChanged?.Invoke(this, EventArgs.Empty);
                ConnectedStatusChanged?.Invoke(this, EventArgs.Empty);
                ConnectedStatusHintChanged?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                Log.Error("Failed to connect to Velox", ex);
                Configuration.Configuration.IsVeloxSelected = false;
                // Close disposes any half-created manager so that a later Connect call does not
                // return early on a broken instance.
                Close();
                ProviderChanged?.Invoke(this, EventArgs.Empty);
                throw;
            }
        }

        /// <summary>
        /// Disconnects from the Velox analytics provider.
        /// </summary>
        public void Close()
        {
            // Handlers are detached before the manager is disposed so that late health events do
            // not raise status changes for a closed provider.
            if (VeloxManager?.HealthCheck != null)
            {
                VeloxManager.HealthCheck.StatusChanged -= HealthCheck_StatusChanged;
                VeloxManager.HealthCheck.HintChanged -= HealthCheck_HintChanged;
            }

            VeloxManager = null;
            ProviderChanged?.Invoke(this, EventArgs.Empty);
            ConnectedStatusChanged?.Invoke(this, EventArgs.Empty);
            ConnectedStatusHintChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Gets a dataset with a given <see cref="Guid" />.
        /// </summary>
        /// <param name="datasetId">The identification of the dataset to return.</param>
        /// <returns>An instance of <see cref="IVeloxDataset" />.</returns>
        public IVeloxDataset GetDataset(Guid datasetId)
        {
            return VeloxManager?.GetDataset(datasetId);
        }

        /// <summary>
        /// Creates a new dataset with unique parameterization.
        /// </summary>
        /// <returns>An instance of <see cref="IVeloxDataset" />.</returns>
        public IVeloxDataset CreateDataset()
        {
            return VeloxManager?.CreateDataset();
        }

        private void ConnectToVelox()
        {
            // The handlers are attached only after the setter has disposed any previous manager.
            VeloxManager = new Velox.Model.VeloxManager();

            VeloxManager.HealthCheck.StatusChanged += HealthCheck_StatusChanged;
            VeloxManager.HealthCheck.HintChanged += HealthCheck_HintChanged;
        }

        private void RestorePreviousSession()
        {
            // Restore provider state
            if (IsVeloxAvailable == true && Configuration.Configuration.IsVeloxSelected == true)
            {
                // Connect rethrows on failure, so a failed reconnect here makes the constructor
                // throw.
                Connect();
            }
        }

        private void HealthCheck_StatusChanged(object sender, EventArgs e)
        {
            ConnectedStatusChanged?.Invoke(this, EventArgs.Empty);
        }

        private void HealthCheck_HintChanged(object sender, EventArgs e)
        {
            ConnectedStatusHintChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
