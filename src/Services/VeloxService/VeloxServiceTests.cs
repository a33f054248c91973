/*
 * Tests VeloxService, which is built without arguments and takes the configuration provider,
 * licence service and configuration service from the analytics locator filled in SetUp. Each test
 * gets a fresh locator and a configuration root named with a new GUID, so a Velox selection stored
 * by one test does not carry over. The first test follows one connection through connect, a
 * reported device error and close by recording the order of ProviderChanged and
 * ConnectedStatusChanged events; the second checks that a stored selection alone does not activate
 * the service.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Fdi.Interface.HealthCheck;
using FluentAssertions;
using Maps.Analytics.Plugin.Properties;
using Maps.Common.Services;
using Maps.Common.Services.ServiceContainer;
using Maps.Licensing;
using Maps.Licensing.Interfaces;
using Maps.Plugins.Interfaces.Services;
using Maps.Plugins.Services.Host;
using Maps.Plugins.Services.ServiceLocator;
using Maps.Stubs.Devices;
using NUnit.Framework;
using ConnectedStatus = Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.ConnectedStatus;

namespace Maps.Analytics.Plugin.Services.VeloxService
{
    /// <summary>
    /// The Velox connection with the plug-in's configuration service and the stand-in Velox.
    /// </summary>
    [TestFixture]
    public class VeloxServiceTests
    {
        private ServiceLocator locator;
        private ConfigurationProvider configurationProvider;
        private string root;

        [SetUp]
        public void SetUp()
        {
            root = Path.Combine(Path.GetTempPath(), "VeloxServiceTests_" + Guid.NewGuid());
            locator = new ServiceLocator();
            configurationProvider = new ConfigurationProvider(root);
            AnalyticsServices.SetLocationProvider(() => locator);
            MapsServices.SetLocationProvider(() => new ServiceContainer());
            AnalyticsServices.Register<IConfigurationProvider>(() => configurationProvider);
            // The second test relies on this licence service not granting VeloxReporting.
            AnalyticsServices.Register<ILicenseService>(() => new LicenseService());
            AnalyticsServices.Register<ConfigurationService.IConfigurationService>(() => new ConfigurationService.ConfigurationService());
        }

        [TearDown]
        public void TearDown()
        {
            AnalyticsServices.SetLocationProvider(null);
            MapsServices.SetLocationProvider(null);
        }

        /// <summary>
        /// Connect stores the Velox selection; Connect and Close tell listeners; health changes of
        /// the device are forwarded until Close detaches them.
        /// </summary>
        [Test]
        public void ConnectSelectsVeloxAndForwardsItsHealthUntilClosed()
        {
            var velox = new VeloxService();
            var events = new List<string>();
            velox.ProviderChanged += (s, e) => events.Add("provider");
            velox.ConnectedStatusChanged += (s, e) => events.Add("status");

            velox.Connect();

            // The selection is read back from the provider under the plug-in's id, showing Connect
            // persisted it.
            configurationProvider.GetSettings<ConfigurationService.Configuration>(PluginIds.AnalyticsPlugin).IsVeloxSelected.Should().BeTrue();
            // Connect raises the provider change before the status change.
            events.Should().Equal("provider", "status");
            velox.ConnectedStatus.Should().Be(ConnectedStatus.Connected);
            velox.ConnectedStatusHint.Should().Be("Connected to Velox analytics provider");

            // The cast lets the test push health reports into the device directly.
            var health = (StandInHealthCheck)velox.VeloxManager.HealthCheck;
            health.Report(HealthStatus.Error, "Velox stopped");
            velox.ConnectedStatus.Should().Be(ConnectedStatus.Disconnected);
            // The hint joins a fixed failure prefix with the reported message.
            velox.ConnectedStatusHint.Should().Be("Failed to connect Analytics provider. Velox stopped");
            events.Should().Equal("provider", "status", "status");

            velox.Close();
            // Close adds a provider change and then a status change, five events in all.
            events.Should().Equal(new[] { "provider", "status", "status", "provider", "status" }, "Close tells listeners the provider is gone");
            health.Report(HealthStatus.Inactive, "Velox back");
            // After Close a new report raises nothing, so the count stays at five.
            events.Should().HaveCount(5, "a closed connection's health is no longer followed");
            // Close leaves the status Disabled, not Disconnected.
            velox.ConnectedStatus.Should().Be(ConnectedStatus.Disabled);
        }

        /// <summary>
        /// A stored Velox selection is not restored without the VeloxReporting licence.
        /// </summary>
        [Test]
        public void StoredSelectionIsNotRestoredWithoutLicence()
        {
            // The selection is stored before the service exists, so only its constructor could
            // restore it.
            AnalyticsServices.Get<ConfigurationService.IConfigurationService>().Configuration.IsVeloxSelected = true;

            var velox = new VeloxService();

            velox.IsVeloxAvailable.Should().BeFalse();
            velox.IsActive.Should().BeFalse();
            // Without an active connection no dataset is created and null is returned.
            velox.CreateDataset().Should().BeNull();
        }
    }
}
