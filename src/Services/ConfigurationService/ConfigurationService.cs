using Maps.Analytics.Plugin.Properties;
using Log = Maps.Plugins.Services.Log;
using Maps.Plugins.Interfaces.Services;
using Maps.Plugins.Services;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Reflection;

namespace Maps.Analytics.Plugin.Services.ConfigurationService
{
    /// <summary>
    /// Configuration service implementation. Used to load/store and provide acces to settings of type <see cref="Configuration" />.
    /// </summary>
    /// <see cref="IConfigurationService" />
    class ConfigurationService : IConfigurationService
    {
        /// <summary>
        /// Default ports and service name used to build the NanominService endpoints
        /// </summary>
        private static int nanominServiceHostPort = 9110;
        /// <summary>
        /// Each address produces two endpoints: the service port 9110 and the test port 9111.
        /// </summary>
        private static int nanominServiceTestHostPort = 9111;
        private static string nanominServiceName = @"NanominService2";

        /// <summary>
        /// Initializes a new instance of <see cref="ConfigurationService" />.
        /// </summary>
        public ConfigurationService()
        {
            Log.Trace("Loading Analytics plugin configuration...");

            ConfigurationProvider.Register(PluginIds.AnalyticsPlugin, "Analytics");

            // The provider is registered before the first read; GetSettings can return null, which
            // is handled after the endpoints are built.
            Configuration = ConfigurationProvider.GetSettings<Configuration>(PluginIds.AnalyticsPlugin);

            //Get additional ip address from App.Config
            var appConfig = System.Configuration.ConfigurationManager.OpenExeConfiguration(Assembly.GetExecutingAssembly().Location);
            var thirdPcIp = appConfig.AppSettings.Settings["ThirdPCIp"];
            var nanominServiceIp = appConfig.AppSettings.Settings["NanominServiceIp"]?.Value ?? "192.168.0.2";

            var nanominServicesToCheck = new List<string> { nanominServiceIp, "localhost" };
            if (thirdPcIp != null)
            {
                nanominServicesToCheck.Insert(1, thirdPcIp.Value);
            }

            var connectionPoints = new List<string>();
            foreach (var ip in nanominServicesToCheck)
            {
                connectionPoints.AddRange(BuildConnectionPointsFromIPAddress(ip));
            }

            // The null checks come after the endpoint list is built, but they must stay before
            // anything reads Configuration.
            if (Configuration == null)
            {
                Log.Trace("Failed loading Analytics plugin configuration. Resetting configuration.");
                Configuration = new Configuration();
            }

            if (Configuration.Templates == null)
            {
                // The handler is not attached yet, so these assignments do not trigger a save on
                // their own.
                Configuration.Templates = new List<TemplateService.Template.AnalyticsTemplate>();
            }

            if (Configuration.NanominServiceEndpoints == null)
            {
                Configuration.NanominServiceEndpoints = connectionPoints;
            }
            else
            {
                // Missing standard endpoints go in front, in their own order of preference.
                var insertAt = 0;
                foreach (var ip in connectionPoints)
                {
                    if (!Configuration.NanominServiceEndpoints.Contains(ip))
                    {
                        Configuration.NanominServiceEndpoints.Insert(insertAt++, ip);
                    }
                }
            }

            // This value is overwritten on every start from the App.config setting, so a
            // user-changed staging area does not survive a restart. A relative setting lies under
            // the system's temporary folder.
            var stagingArea = appConfig.AppSettings.Settings["MineralogyExportStagingArea"]?.Value;
            Configuration.MineralogyExportStagingArea = stagingArea == null
                ? @"D:\MineralogyExportStagingArea"
                : System.IO.Path.Combine(System.IO.Path.GetTempPath(), stagingArea);

            // Subscribing last keeps the fixes above from writing to storage. Those fixes are
            // saved only on the next change.
            Configuration.Changed += Configuration_Changed;
        }

        private List<string> BuildConnectionPointsFromIPAddress(string ipAddress)
        {
            return new List<string>() {
                $"net.tcp://{ipAddress}:{nanominServiceHostPort}/{nanominServiceName}",
                $"net.tcp://{ipAddress}:{nanominServiceTestHostPort}/{nanominServiceName}"
            };
        }

        private void Configuration_Changed(object sender, EventArgs e)
        {
            ConfigurationProvider.StoreSettings(PluginIds.AnalyticsPlugin, Configuration);
        }

        /// <summary>
        /// Gets configuration provider.
        /// </summary>
        private IConfigurationProvider ConfigurationProvider => AnalyticsServices.Get<IConfigurationProvider>();

        /// <summary>
        /// Gets the configuration store.
        /// </summary>
        public Configuration Configuration { get; }
    }
}
