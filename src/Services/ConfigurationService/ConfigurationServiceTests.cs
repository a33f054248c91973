using System;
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
        /// ThreadStatic means the stub seen by the locator lambda is per thread; tests running on
        /// another thread would see null.
        /// </summary>
        [ThreadStatic]
        private static IPluginsServiceLocator serviceLocatorStub;
        protected static IServiceContainer ServiceContainerStub;

        private ConfigurationService configuration;

        private IConfigurationProvider configurationProvider;

        private ILoggingService loggingService;

        public ConfigurationServiceTests()
        {
            // The lambdas read the fields at lookup time, so the stubs replaced in Setup are the
            // ones returned.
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
            configurationProvider = MockRepository.GenerateMock<IConfigurationProvider>();
            serviceLocatorStub.Stub(i => i.GetService<IConfigurationProvider>()).Return(configurationProvider);
            // Returning null from GetSettings makes the service start from its default
            // configuration instead of stored settings.
            configurationProvider.Stub(i => i.GetSettings<Configuration>(Arg<System.Guid>.Is.Anything, Arg<DataContractResolver>.Is.Anything, Arg<IDataContractSurrogate>.Is.Anything)).Return(null);

            // Built last so its construction resolves the provider and logging stubs set up above.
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
            // Setting SelectedFdi is expected to persist the configuration straight away through
            // StoreSettings.
            configuration.Configuration.SelectedFdi = FdiType.Simulator;

            configurationProvider.AssertWasCalled(i => i.StoreSettings(Arg<System.Guid>.Is.Anything, Arg<object>.Is.Anything));
        }
    }
}
