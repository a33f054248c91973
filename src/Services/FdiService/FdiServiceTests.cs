/*
 * Unit tests for how the FDI service picks its provider and which provider types it offers. The
 * constructor points two static service-locator hooks at thread-static stubs. Each Setup rebuilds
 * those stubs, so every FdiService a test creates gets logging, licensing, configuration, the
 * provider factory and automation state from fresh Rhino Mocks stubs. A test changes one input (a
 * license flag, the saved selection or the automation flag) before building the service. It then
 * checks the selection, the offered types, or the connection status and its events.
 */
using System;
using Fdi.Interface;
using Fdi.Utils;
using FluentAssertions;
using Maps.Analytics.Plugin.Common;
using Maps.Analytics.Plugin.Services.FdiService;
using Maps.Common.Services;
using Maps.Common.Services.Logging;
using Maps.Common.Services.ServiceContainer;
using Maps.Common.Utils.Nunit;
using Maps.Licensing;
using Maps.Licensing.Interfaces;
using Maps.Plugins.Interfaces.Services.ServiceLocator;
using Maps.Plugins.Services.Services.AutomationStateService;
using NUnit.Framework;
using Rhino.Mocks;
using Maps.Analytics.Plugin.Services.ConfigurationService;

namespace Maps.Analytics.Plugin.Services.FdiService
{
    public class FdiServiceTests
    {
        /// <summary>
        /// ThreadStatic gives each thread its own copy of these locator fields, so tests on
        /// different threads do not share stubs.
        /// </summary>
        [ThreadStatic]
        private static IPluginsServiceLocator serviceLocatorStub;

        [ThreadStatic]
        private static IServiceContainer  serviceContainerStub;

        private IConfigurationService configurationService;
        private Configuration configuration;
        private FdiService fdiService;
        private ILoggingService loggingService;
        private ILicenseService licenseServiceStub;
        private IFdiProviderFactory fdiProviderFactoryStub;
        private IAutomationStateService automationStateServiceStub;
        private ILicenseOption mineralogyLicenseStub;
        private ILicenseOption analyticsLicenseStub;

        /// <summary>
        /// The registered providers are lambdas that read the static fields when called, so the new
        /// stubs built by each Setup are picked up without registering again.
        /// </summary>
        public FdiServiceTests()
        {
            MapsServices.SetLocationProvider(() => serviceContainerStub);
            AnalyticsServices.SetLocationProvider(() => serviceLocatorStub);
        }

        [SetUp]
        public void Setup()
        {
            // This is created before both helpers because both locators return this one stub for
            // ILoggingService, so a test can inspect log calls made through either path.
            loggingService = MockRepository.GenerateStub<ILoggingService>();

            SetupMapsServices();
            SetupLocalServices();
        }

        private void SetupLocalServices()
        {
            serviceLocatorStub = MockRepository.GenerateStub<IPluginsServiceLocator>();
            serviceLocatorStub.Stub(i => i.GetService<ILoggingService>()).Return(loggingService);

            mineralogyLicenseStub = MockRepository.GenerateStub<ILicenseOption>();
            analyticsLicenseStub = MockRepository.GenerateStub<ILicenseOption>();
            licenseServiceStub = MockRepository.GenerateStub<ILicenseService>();

            // Each license option has its own stub so a test can activate one and not the other.
            // IsActivated is not stubbed here, so it returns false unless a test stubs it.
            licenseServiceStub.Stub(l => l.GetLicense(LicenseOptionName.Analytics))
                              .Return(analyticsLicenseStub);

            licenseServiceStub.Stub(l => l.GetLicense(LicenseOptionName.Mineralogy))
                              .Return(mineralogyLicenseStub);

            serviceLocatorStub.Stub(i => i.GetService<ILicenseService>())
                              .Return(licenseServiceStub);

            // This is built with GenerateMock rather than GenerateStub, but only its Configuration
            // property is stubbed below.
            configurationService = MockRepository.GenerateMock<IConfigurationService>();
            serviceLocatorStub.Stub(i => i.GetService<IConfigurationService>())
                              .Return(configurationService);

            // It starts at None so there is no saved selection unless a test sets one. The stubbed
            // property returns this same object, so changes made by the test or the service are
            // visible to both.
            configuration = new Configuration
            {
                SelectedFdi = FdiType.None
            };
            configurationService.Stub(i => i.Configuration)
                .Return(configuration);

            fdiProviderFactoryStub = MockRepository.GenerateStub<IFdiProviderFactory>();
            serviceLocatorStub.Stub(i => i.GetService<IFdiProviderFactory>())
                              .Return(fdiProviderFactoryStub);

            automationStateServiceStub = MockRepository.GenerateStub<IAutomationStateService>();
            serviceLocatorStub.Stub(i => i.GetService<IAutomationStateService>())
                              .Return(automationStateServiceStub);
        }

        private void SetupMapsServices()
        {
            serviceContainerStub = MockRepository.GenerateStub<IServiceContainer>();
            serviceContainerStub.Stub(i => i.GetService<ILoggingService>())
                .Return(loggingService);
        }

        [Test]
        public void FirstCreationDoesNotSelectDefaultProvider()
        {
            // With the saved selection left at None, building the service must leave Fdi null
            // rather than pick a default.
            fdiService = new FdiService();
            Assert.IsNull(fdiService.Fdi);
        }

        [Test]
        public void SelectsPreviousSelectedFdi()
        {
            // Bruker, the saved type, is only expected to be offered when the mineralogy license
            // is active, so it is activated before the saved selection is restored.
            mineralogyLicenseStub.Stub(m => m.IsActivated).Return(true);

            FdiType expectedType = FdiType.Bruker;
            configuration.SelectedFdi = expectedType;

            fdiProviderFactoryStub.Stub(f => f.Create(expectedType))
                .Return(MockRepository.GenerateStub<IFdi>());

            fdiService = new FdiService();
            Assert.AreEqual(expectedType, fdiService.CurrentFdiType, "Expected to select the previously selected fdi instance, but it didnt!");
        }

        [Test]
        [TestCase(true)]
        [TestCase(false)]
        public void OnlyAllowBrukerIfMineralogyLicensed(bool mineralogyIsLicensed)
        {
            // Each TestCase runs once per flag value, and the license flag alone decides whether
            // Bruker should appear in AvailableFdiTypes.
            mineralogyLicenseStub.Stub(m => m.IsActivated).Return(mineralogyIsLicensed);

            fdiService = new FdiService();
            Assert.AreEqual(mineralogyIsLicensed, fdiService.AvailableFdiTypes.Contains(FdiType.Bruker));
        }

        [Test]
        [TestCase(true)]
        [TestCase(false)]
        public void OnlyAllowVeloxIfAnalyticsIsLicensed(bool analyticsIsLicensed)
        {
            analyticsLicenseStub.Stub(m => m.IsActivated).Return(analyticsIsLicensed);

            fdiService = new FdiService();
            Assert.AreEqual(analyticsIsLicensed, fdiService.AvailableFdiTypes.Contains(FdiType.Velox));
        }

        [Test]
        [TestCase(true)]
        [TestCase(false)]
        public void OnlyAllowSimulatorIfLaunchedByAutomation(bool isLaunchedByAutomation)
        {
            // This follows the same pattern for the simulator, keyed on the automation flag
            // instead of a license.
            automationStateServiceStub.Stub(a => a.IsThisAnAutomationRun).Return(isLaunchedByAutomation);

            fdiService = new FdiService();
            Assert.AreEqual(isLaunchedByAutomation, fdiService.AvailableFdiTypes.Contains(FdiType.Simulator));
        }

        /// <summary>
        /// A device made with the plug-in's FDI logger logs to Maps; its health is followed until
        /// another provider is selected.
        /// </summary>
        [Test]
        public void SelectedDeviceLogsToMapsAndReportsItsHealthUntilReplaced()
        {
            // The device comes from the plug-in's own factory, with the logger it resolves.
            serviceLocatorStub.Stub(i => i.GetService<FdiLoggerService.IFdiLoggerService>()).Return(new FdiLoggerService.FdiLoggerService());
            // The real factory builds the Velox device once, before the service exists, so its
            // logger and health check are the real ones. The stubbed factory then hands that same
            // device to the service.
            fdiProviderFactoryStub.Stub(f => f.Create(FdiType.Velox)).Return(new FdiProviderFactory().Create(FdiType.Velox));
            fdiService = new FdiService();
            // After the Error report the count must be 2. Switching to None must add exactly one
            // more, and the Inactive report on the dropped device must add none, so the count
            // stays at 3.
            var statusChanges = 0;
            fdiService.ConnectedStatusChanged += (s, e) => statusChanges++;

            fdiService.SelectFdi(FdiType.Velox);

            configuration.SelectedFdi.Should().Be(FdiType.Velox);
            fdiService.ConnectedStatus.Should().Be(Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.ConnectedStatus.Connected);
            // This yields the argument array of each LogInfo call on the shared logging stub. At
            // least one call's second argument must equal the provider's application name. The
            // nulls in the lambda only identify the method.
            loggingService.GetArgumentsForCallsMadeOn(l => l.LogInfo(null, null)).Should().Contain(a => (string)a[1] == fdiService.ProviderApplicationName);
            // The cast works because the Velox device from the real factory exposes this
            // health-check type, which lets the test report a status directly.
            var health = (Maps.Stubs.Devices.StandInHealthCheck)fdiService.Fdi.HealthCheck;
            health.Report(Fdi.Interface.HealthCheck.HealthStatus.Error, "Detector cold");
            // The expected hint is the fixed failure text followed by the message from the Error
            // report.
            fdiService.ConnectedStatusHint.Should().Be("Failed to connect Analytics provider. Detector cold");
            statusChanges.Should().Be(2);

            // The test keeps its reference to the old health check, so a report on it after the
            // switch shows whether the service still listens to it.
            fdiService.SelectFdi(FdiType.None);
            health.Report(Fdi.Interface.HealthCheck.HealthStatus.Inactive, "Detector warm");
            statusChanges.Should().Be(3, "the replaced device is no longer followed");
            fdiService.ConnectedStatus.Should().Be(Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.ConnectedStatus.Disabled);
        }
    }
}
