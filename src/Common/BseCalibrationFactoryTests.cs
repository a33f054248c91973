/*
 * Tests that BseCalibrationFactory.Create fails when no nanomin app service is registered, and
 * when the registered service reports that nanomin is not installed. A Rhino Mocks service-locator
 * stub is recreated before each test and wired once into AnalyticsServices, so the factory
 * resolves its services through that stub.
 */
using Maps.Analytics.Plugin.Services;
using Maps.Analytics.Plugin.Services.NanominAppService;
using Maps.Plugins.Interfaces.Services.ServiceLocator;
using NUnit.Framework;
using Rhino.Mocks;
using System;

namespace Maps.Analytics.Plugin.Common
{
    [TestFixture]
    public class BseCalibrationFactoryTests
    {
        private IPluginsServiceLocator analyticsServicesStub;
        private INanominAppService nanominAppService;

        public BseCalibrationFactoryTests()
        {
            // The lambda reads the field each time it runs, so each test sees the fresh stub from
            // SetUp without registering again.
            AnalyticsServices.SetLocationProvider(() => analyticsServicesStub);
        }

        [SetUp]
        public void SetUp()
        {
            analyticsServicesStub = MockRepository.GenerateStub<IPluginsServiceLocator>();
        }

        private void SetNanominAppService()
        {
            nanominAppService = MockRepository.GenerateStub<INanominAppService>();
            // This must run after SetUp has replaced the locator stub, otherwise the registration
            // lands on a discarded stub.
            analyticsServicesStub.Stub(a => a.GetService<INanominAppService>()).Return(nanominAppService);
        }

        [Test]
        public void Create_NoNanominService_Throws()
        {
            var factoryUnderTest = new BseCalibrationFactory();
            // With no GetService stubbed, the locator stub returns null for the service, and the
            // test expects that null to surface as a NullReferenceException from Create.
            Assert.Throws<NullReferenceException>(() => factoryUnderTest.Create(),
                "Expected to get a null reference exception when trying to create a new bse calibration " +
                "without the nanomin app servicebeing instantiated");
        }

        [Test]
        public void Create_NanominNotInstalled_Throws()
        {
            SetNanominAppService();
            // With the service present but reporting false, Create must refuse with
            // InvalidOperationException instead of building a calibration.
            nanominAppService.Stub(n => n.IsNanominInstalled).Return(false);
            var factoryUnderTest = new BseCalibrationFactory();
            Assert.Throws<InvalidOperationException>(() => factoryUnderTest.Create(),
                "expected invalid operation exception if nanomin is not installed");
        }
    }
}
