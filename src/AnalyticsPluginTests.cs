using System;
using System.ComponentModel.Composition;
using FluentAssertions;
using Maps.Analytics.Plugin.Services;
using Maps.Analytics.Plugin.Services.FdiService;
using Maps.Analytics.Plugin.Services.VeloxService;
using Maps.Common.Services;
using Maps.Common.Services.ServiceContainer;
using Maps.Licensing.Interfaces;
using Maps.Plugins.DataTypes;
using Maps.Plugins.Interfaces.Services;
using Maps.Plugins.Interfaces.Services.ServiceLocator;
using Nano.Math;
using NanoMineralModel;
using NUnit.Framework;
using Rhino.Mocks;
using Rhino.Mocks.Constraints;

namespace Maps.Analytics.Plugin
{
    [TestFixture]
    public class AnalyticsPluginTests
    {
        private static IPluginsServiceLocator serviceLocatorStub;
        private static IServiceContainer serviceContainerStub;

        private ISelectionService selectionService;
        private IMenuPopulationService menuPopulationService;

        private AnalyticsPlugin analyticsPlugin;

        public AnalyticsPluginTests()
        {
            // The static locator fields are read through these lambdas on every lookup, so each
            // test's fresh stubs from Setup take effect without registering the providers again.
            AnalyticsServices.SetLocationProvider(() => serviceLocatorStub);
            MapsServices.SetLocationProvider(() => serviceContainerStub);
        }

        [SetUp]
        public void Setup()
        {
            // New stubs per test keep expectations set in one test from leaking into the next,
            // since the fields are static and shared through the location providers.
            serviceLocatorStub = MockRepository.GenerateStub<IPluginsServiceLocator>();
            serviceContainerStub = MockRepository.GenerateStub<IServiceContainer>();

            selectionService = MockRepository.GenerateStub<ISelectionService>();
            menuPopulationService = MockRepository.GenerateStub<IMenuPopulationService>();

            serviceContainerStub.Stub(s => s.GetService<ISelectionService>()).Return(selectionService);
            serviceContainerStub.Stub(s => s.GetService<IMenuPopulationService>()).Return(menuPopulationService);

            // The plugin is built after the containers are stubbed so anything it resolves on
            // construction gets these stubs.
            analyticsPlugin = new AnalyticsPlugin();
        }

        [TearDown]
        public void TearDown()
        {
            serviceLocatorStub = null;
            serviceContainerStub = null;
            analyticsPlugin = null;
            selectionService = null;
        }

        [Test]
        public void GetWorkflowsWorks()
        {
            Assert.IsNotNull(analyticsPlugin.GetWorkflows(), "analytics plugin doesn't return a list of workflows");
        }

        [Test]
        public void EnsureCorrectPluginGuid()
        {
            Assert.AreEqual(Plugin.Properties.PluginIds.AnalyticsPlugin, analyticsPlugin.PluginGuid, "plugin guid retured for the analytics plugin doesn't match the one used within the plugin");
        }

        [Test]
        public void EnsureBasicPropertiesAreSetup()
        {
            Assert.That(analyticsPlugin.DisplayName, Is.Not.Null.And.Not.Empty, "analytics plugin doesnt have a name set");
            Assert.IsNotNull(analyticsPlugin.Version, "analytics plugin doesn't have a version set");
        }

        /// <summary>
        /// The same inactive option is returned for both Analytics and Reporting, so neither
        /// license can make the plugin look active.
        /// </summary>
        [Test]
        public void CheckLicenseStateFalseWhenNoLicense()
        {
            var licenseOption = MockRepository.GenerateMock<ILicenseOption>();
            licenseOption.Stub(l => l.IsActivated).Return(false);

            var licenseService = MockRepository.GenerateStub<ILicenseService>();
            licenseService.Stub(l => l.GetLicense(LicenseOptionName.SelectAnalytics_V0)).Return(licenseOption);
            licenseService.Stub(l => l.GetLicense(LicenseOptionName.Mineralogy_V0)).Return(licenseOption);

            // The license service is stubbed after the plugin exists, which only works if Active
            // and IsLicensed look up the license each time they are read.
            serviceLocatorStub.Stub(s => s.GetService<ILicenseService>()).Return(licenseService);

            Assert.IsFalse(analyticsPlugin.Active, "analytics plugin not licensed but is marked as active.");
            Assert.IsFalse(analyticsPlugin.IsLicensed, "analytics plugin is not licensed but is marked as licensed.");
        }

        /// <summary>
        /// Only the Analytics option is stubbed here; an activated Analytics license alone is
        /// expected to make the plugin both active and licensed.
        /// </summary>
        [Test]
        public void CheckLicenseStateTrueWhenLicensed()
        {
            var licenseOption = MockRepository.GenerateMock<ILicenseOption>();
            licenseOption.Stub(l => l.IsActivated).Return(true);

            var licenseService = MockRepository.GenerateStub<ILicenseService>();
            licenseService.Stub(l => l.GetLicense(LicenseOptionName.SelectAnalytics_V0)).Return(licenseOption);

            serviceLocatorStub.Stub(s => s.GetService<ILicenseService>()).Return(licenseService);

            Assert.IsTrue(analyticsPlugin.Active, "analytics plugin licensed but is marked as not active.");
            Assert.IsTrue(analyticsPlugin.IsLicensed, "analytics plugin is licensed but is marked as not licensed.");
        }

        /// <summary>
        /// A flag set from WhenCalled records the forwarded call without a strict mock expectation.
        /// </summary>
        [Test]
        public void EnsureCloseCalledOnFdiWhenPluginClosed()
        {
            var closeCalledOnFdi = false;

            var closedFdi = MockRepository.GenerateStub<IFdiService>();
            closedFdi.Stub(f => f.CloseFdi()).WhenCalled(_ => closeCalledOnFdi = true);

            serviceLocatorStub.Stub(s => s.GetService<IFdiService>()).Return(closedFdi);
            serviceLocatorStub.Stub(s => s.GetService<IVeloxService>()).Return(MockRepository.GenerateStub<IVeloxService>());

            analyticsPlugin.Close();

            Assert.IsTrue(closeCalledOnFdi, "analytics plugins should forward the close call to the fdi service when it is closed");
        }       
    }
}
