/*
 * Tests for ConfigurationService. The constructor routes AnalyticsServices to a thread-static
 * locator field and MapsServices to a container field. Setup stubs logging and an
 * IConfigurationProvider mock whose GetSettings returns null, so each new ConfigurationService
 * starts with nothing stored. The tests check that changing SelectedFdi stores the settings, that
 * first-start defaults come from App.config, and that stored endpoints are appended after the
 * standard ones when read back through a real ConfigurationProvider.
 */
using System;
using System.Linq;
using FluentAssertions;
using Maps.Analytics.Plugin.Common;
using Maps.Analytics.Plugin.Properties;
using Maps.Common.Services;
using Maps.Common.Services.ServiceContainer;
using Maps.Common.Services.Logging;
using Maps.Plugins.Interfaces.Services;
using Maps.Plugins.Interfaces.Services.ServiceLocator;
using NUnit.Framework;
using Rhino.Mocks;
using System.Runtime.Serialization;

namespace Maps.Analytics.Plugin.Services.ConfigurationService
{
    internal class ConfigurationServiceTests
    {
        /// <summary>
        /// Each thread holds its own value, so the lambda registered in the constructor returns the
        /// locator assigned on the thread that calls it, and null on any other thread.
        /// </summary>
        [ThreadStatic]
        private static IPluginsServiceLocator serviceLocatorStub;
        /// <summary>
        /// Not thread-static, unlike the locator field above, so every thread sees the same
        /// container.
        /// </summary>
        protected static IServiceContainer ServiceContainerStub;

        private ConfigurationService configuration;

        private IConfigurationProvider configurationProvider;

        private ILoggingService loggingService;

        public ConfigurationServiceTests()
        {
            AnalyticsServices.SetLocationProvider(() => serviceLocatorStub);
            MapsServices.SetLocationProvider(() => ServiceContainerStub);
        }       

        [SetUp]
        public void Setup()
        {
            ServiceContainerStub = MockRepository.GenerateStub<IServiceContainer>();
            loggingService = MockRepository.GenerateStub<ILoggingService>();
            ServiceContainerStub.Stub(s => s.GetService<ILoggingService>()).Return(loggingService);

            serviceLocatorStub = MockRepository.GenerateStub<IPluginsServiceLocator>();
            // GenerateMock rather than GenerateStub, so that AssertWasCalled and
            // GetArgumentsForCallsMadeOn can inspect the calls the service makes.
            configurationProvider = MockRepository.GenerateMock<IConfigurationProvider>();
            serviceLocatorStub.Stub(i => i.GetService<IConfigurationProvider>()).Return(configurationProvider);
            // Returns null for any id, resolver and surrogate, so the service finds nothing stored
            // and builds its defaults.
            configurationProvider.Stub(i => i.GetSettings<Configuration>(Arg<System.Guid>.Is.Anything, Arg<DataContractResolver>.Is.Anything, Arg<IDataContractSurrogate>.Is.Anything)).Return(null);

            configuration = new ConfigurationService();
        }       

        [TearDown]
        public void TearDown()
        {
            serviceLocatorStub = null;
            configuration = null;
        }

        [Test]
        public void SelectedFdiChangeTriggersConfigurationStore()
        {
            // Setting this one property must be enough to trigger StoreSettings.
            configuration.Configuration.SelectedFdi = FdiType.Simulator;

            configurationProvider.AssertWasCalled(i => i.StoreSettings(Arg<System.Guid>.Is.Anything, Arg<object>.Is.Anything));
        }

        private static readonly string[] AppConfigEndpoints =
        {
            "net.tcp://127.0.0.1:9110/NanominService2", "net.tcp://127.0.0.1:9111/NanominService2",
            "net.tcp://localhost:9110/NanominService2", "net.tcp://localhost:9111/NanominService2"
        };

        /// <summary>
        /// A first start takes the Nanomin endpoints from the plug-in's App.config address, then
        /// localhost, and the staging area from App.config; none of these fixes is stored yet.
        /// </summary>
        [Test]
        public void FirstStartBuildsEndpointsFromAppConfig()
        {
            configuration.Configuration.NanominServiceEndpoints.Should().Equal(AppConfigEndpoints);
            configuration.Configuration.MineralogyExportStagingArea.Should().Be(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "MineralogyExportStagingArea"));
            configuration.Configuration.Templates.Should().BeEmpty();
            // GetArgumentsForCallsMadeOn lists every StoreSettings call whatever the placeholder
            // arguments, so an empty result means the defaults were not saved.
            configurationProvider.GetArgumentsForCallsMadeOn(i => i.StoreSettings(System.Guid.Empty, null)).Should().BeEmpty();
        }

        /// <summary>
        /// Stored endpoints are kept after the standard ones, which keep their order of preference.
        /// </summary>
        [Test]
        public void StoredEndpointsFollowTheStandardOnes()
        {
            var stored = new Configuration { NanominServiceEndpoints = new System.Collections.Generic.List<string> { "net.tcp://lab:9110/NanominService2" } };
            // A real provider over the system temp folder writes the stored configuration under
            // the plugin id. A real ServiceLocator then replaces the stub so that a new
            // ConfigurationService reads that configuration back.
            var provider = new Maps.Plugins.Services.Host.ConfigurationProvider(System.IO.Path.GetTempPath());
            provider.StoreSettings(PluginIds.AnalyticsPlugin, stored);
            serviceLocatorStub = new Maps.Plugins.Services.ServiceLocator.ServiceLocator();
            serviceLocatorStub.RegisterService<IConfigurationProvider>(() => provider);

            var loaded = new ConfigurationService().Configuration;

            // Five entries are expected: the four App.config endpoints in order, then the stored
            // lab endpoint.
            loaded.NanominServiceEndpoints.Should().Equal(AppConfigEndpoints.Concat(new[] { "net.tcp://lab:9110/NanominService2" }));
        }
    }
}
