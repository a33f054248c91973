/*
 * Checks that SetupTabControl.CanServe is true only in the case where the analytics service
 * reports both general availability and availability for the given tile layer. The constructor
 * points MapsServices and AnalyticsServices at lambdas that read the thread-static fields, and
 * Setup fills those fields with fresh stubs before each case. Setup registers selection service
 * and job director stubs on the locator. Each test case then adds its own analytics service stub
 * to the container before it creates the control.
 */
using System;
using System.Threading;
using Maps.Analytics.Plugin.Services;
using Maps.Common.PerseusBase;
using Maps.Common.Services;
using Maps.Common.Services.ServiceContainer;
using Maps.Plugins.Interfaces;
using Maps.Plugins.Interfaces.Services.AnalyticsService;
using Maps.Plugins.Interfaces.Services.ServiceLocator;
using NUnit.Framework;
using Rhino.Mocks;

namespace Maps.Analytics.Plugin.Controls.SetupTab
{
    [TestFixture]
    public class SetupTabControlTests
    {
        /// <summary>
        /// Marked ThreadStatic, so each thread has its own slot. The provider lambdas read the
        /// field each time they are called rather than when they are registered.
        /// </summary>
        [ThreadStatic]
        private static IServiceContainer serviceContainerMock;

        [ThreadStatic]
        private static IPluginsServiceLocator serviceLocatorMock;

        public SetupTabControlTests()
        {
            // Registered once per fixture instance. The lambdas capture the static fields, so the
            // new stubs assigned in Setup take effect without registering again.
            MapsServices.SetLocationProvider(() => serviceContainerMock);
            AnalyticsServices.SetLocationProvider(() => serviceLocatorMock);
        }

        [SetUp]
        public void Setup()
        {
            serviceContainerMock = MockRepository.GenerateStub<IServiceContainer>();
            serviceLocatorMock = MockRepository.GenerateStub<IPluginsServiceLocator>();

            Maps.Plugins.Interfaces.Services.ISelectionService selectionServiceMock = MockRepository.GenerateStub<Maps.Plugins.Interfaces.Services.ISelectionService>();
            // The locator stubs return the same selection service and job director instance for
            // every GetService call within one test.
            serviceLocatorMock.Stub(sc => sc.GetService<Maps.Plugins.Interfaces.Services.ISelectionService>()).Return(selectionServiceMock);
            IJobDirector iJobDirectorMock = MockRepository.GenerateStub<IJobDirector>();
            serviceLocatorMock.Stub(sc => sc.GetService<IJobDirector>()).Return(iJobDirectorMock);
        }

        [TearDown]
        public void TearDown()
        {
            // Only the container field is cleared here; the locator keeps its stub until the next
            // Setup replaces it.
            serviceContainerMock = null;
        }

        /// <summary>
        /// The four rows cover the truth table. The result is true only when isAvailable and
        /// availableForLayer are both true; for example, (true, false) expects false.
        /// </summary>
        [Test]
        [Category("Wpf")]
        [Apartment(ApartmentState.STA)]
        [TestCase(true, true, true)]
        [TestCase(false, true, false)]
        [TestCase(true, false, false)]
        [TestCase(false, false, false)]
        public void TestIfCanServe(bool isAvailable, bool availableForLayer, bool expected)
        {
            IAnalyticsService analyticsService =
                MockRepository.GenerateStub<IAnalyticsService>();

            analyticsService.Stub(aservice => aservice.IsAvailable).Return(isAvailable);
            analyticsService.Stub(
                aservice => aservice.AnalyticsAvailableForLayer(
                    Arg<ITileLayer>.Is.Anything)).Return(availableForLayer);

            // The analytics stub goes on the container that MapsServices resolves to, and it is
            // added after Setup has created that container.
            serviceContainerMock.Stub(sc => sc.GetService<IAnalyticsService>()).Return(analyticsService);

            ITileLayer tileLayer = MockRepository.GenerateStub<ITileLayer>();

            // The control is created only after every stub is registered.
            SetupTabControl instance = new SetupTabControl();

            Assert.AreEqual(expected, instance.CanServe(tileLayer),
                            "Incorrect return value for canserve on the SetupTabControl");
        }
    }
}
