/*
 * Unit tests for ApplySettingsService built on Rhino Mocks stubs. Each test gets fresh
 * service-locator and container stubs that return a logging service, a configuration service with
 * a stubbed Configuration, and an FDI service whose current selection is a new FdiDefinition. The
 * tests check the dirty flag, both events, and that Apply writes the opacity into the
 * configuration.
 */
using Maps.Analytics.Plugin.Services.ConfigurationService;
using Maps.Analytics.Plugin.Services.FdiDiscoveryService.FdiDefinitionModel;
using Maps.Analytics.Plugin.Services.FdiService;
using Maps.Common.Services;
using Maps.Common.Services.ServiceContainer;
using Maps.Common.Services.Logging;
using Maps.Plugins.Interfaces.Services.ServiceLocator;
using NUnit.Framework;
using System;
using Rhino.Mocks;

namespace Maps.Analytics.Plugin.Services.ApplySettingsService
{
    internal class ApplySettingsServiceTests
    {
        /// <summary>
        /// ThreadStatic keeps the stubs per thread, so tests running on different threads do not
        /// share them.
        /// </summary>
        [ThreadStatic] private static IServiceLocator serviceLocatorStub;
        [ThreadStatic] private static IServiceContainer serviceContainerStub;
        [ThreadStatic] private static Configuration configStub;
        private ApplySettingsService applySettingsService;

        public ApplySettingsServiceTests()
        {
            // The providers are lambdas that read the static fields on each call, so setting them
            // once here still picks up the new stubs Setup creates for every test.
            AnalyticsServices.SetLocationProvider(() => serviceLocatorStub);
            MapsServices.SetLocationProvider(() => serviceContainerStub);
        }

        [SetUp]
        public void Setup()
        {
            serviceLocatorStub = MockRepository.GenerateStub<IServiceLocator>();
            serviceContainerStub = MockRepository.GenerateStub<IServiceContainer>();

            var loggingService = MockRepository.GenerateStub<ILoggingService>();
            serviceContainerStub.Stub(i => i.GetService<ILoggingService>()).Return(loggingService);

            var configServiceStub = MockRepository.GenerateStub<IConfigurationService>();
            serviceLocatorStub.Stub(i => i.GetService<IConfigurationService>()).Return(configServiceStub);
            configStub = MockRepository.GenerateStub<Configuration>();
            configServiceStub.Stub(i => i.Configuration).Return(configStub);
            var fdiService = MockRepository.GenerateStub<IFdiService>();
            serviceLocatorStub.Stub(i => i.GetService<IFdiService>()).Return(fdiService);
            // Return hands back the same instance on every call, so the service's initial
            // selection equals the FDI service's, and Apply in the opacity test does not call
            // OpenFdi.
            fdiService.Stub(i => i.SelectedFdiDefinition).Return(new FdiDefinition());
            // Constructed last, since the constructor reads the FDI and configuration services
            // stubbed above.
            applySettingsService = new ApplySettingsService();
        }

        [TearDown]
        public void TearDown()
        {
            applySettingsService = null;
            serviceLocatorStub = null;
            configStub = null;
        }

        [Test]
        public void IsValid()
        {
            Assert.IsTrue(applySettingsService.IsValid);
        }

        [Test]
        public void IsNotDirty()
        {
            Assert.IsFalse(applySettingsService.IsDirty);
        }

        [Test]
        public void ChangeTriggersIsDirty()
        {
            // Any non-null definition marks the state dirty, even an empty one.
            applySettingsService.SelectedFdiDefinition = new FdiDefinition();
            Assert.IsTrue(applySettingsService.IsDirty);
        }

        [Test]
        public void ChangeOpacityTriggersIsDirty()
        {
            // 0.1 only needs to differ from the value read at construction to count as a change.
            applySettingsService.DefaultAdditiveOpacity = 0.1;
            Assert.IsTrue(applySettingsService.IsDirty);
        }

        [Test]
        public void FdiDefinitionChangeTriggersSelectedFdiDefinitionChanged()
        {
            var selectedFdiChanged = false;
            applySettingsService.SelectedFdiDefinitionChanged += (sender, args) => selectedFdiChanged = true;

            applySettingsService.SelectedFdiDefinition = new FdiDefinition();
            Assert.IsTrue(selectedFdiChanged);
        }

        [Test]
        public void IsDirtyChangeTriggersChanged()
        {
            var changed = false;
            applySettingsService.Changed += (sender, args) => changed = true;

            applySettingsService.SelectedFdiDefinition = new FdiDefinition();
            Assert.IsTrue(changed);
        }
        
        [Test]
        public void VerifyDefaultAdditiveOpacityIsApplied()
        {
            applySettingsService.DefaultAdditiveOpacity = 0.1;
            applySettingsService.Apply();
            // Reading the value back works because a Rhino stub keeps values written to its
            // properties.
            Assert.AreEqual(0.1, configStub.DefaultAdditiveOpacity);
            Assert.IsFalse(applySettingsService.IsDirty);
        }
    }
}
