/*
 * Tests how FdiStatusService derives its connected status and hint from the current IFdi's health
 * check, and how it raises change events. The constructor routes AnalyticsServices lookups to a
 * thread-static locator stub. Setup fills that stub with a fresh IFdiService stub and then builds
 * the service under test. Tests stub IFdiService.Fdi, its HealthCheck and its About, then read
 * ConnectedStatus or ConnectedStatusHint. Other tests raise FdiChanged, StatusChanged or
 * HintChanged on the stubs and check that the service fires its own matching events.
 */
using Fdi.Interface;
using Fdi.Interface.About;
using Fdi.Interface.HealthCheck;
using FluentAssertions;
using Maps.Analytics.Plugin.Services.FdiService;
using Maps.Plugins.Interfaces.Services.ServiceLocator;
using NUnit.Framework;
using Rhino.Mocks;
using System;
using System.Linq;

namespace Maps.Analytics.Plugin.Services.FdiStatusService
{
    [TestFixture]
    public class FdiStatusServiceTests
    {
        /// <summary>
        /// Thread-static, and the provider lambda reads this field on each lookup, so every thread
        /// sees the stub that its own Setup stored.
        /// </summary>
        [ThreadStatic]
        static IPluginsServiceLocator serviceLocatorStub = null;

        IFdiService fdiServiceMock;
        FdiStatusService fdiStatusService = null;

        public FdiStatusServiceTests()
        {
            AnalyticsServices.SetLocationProvider(() => serviceLocatorStub);
        }

        [SetUp]
        public void Setup()
        {
            serviceLocatorStub = MockRepository.GenerateStub<IPluginsServiceLocator>();
            // A stub, so unstubbed members such as Fdi return their default, null, until a test
            // stubs them.
            fdiServiceMock = MockRepository.GenerateStub<IFdiService>();
            serviceLocatorStub.Stub(i => (i.GetService<IFdiService>()))
                .Return(fdiServiceMock);

            fdiStatusService = new FdiStatusService();
        }
        
        [TearDown]
        public void TearDown()
        {
            serviceLocatorStub = null;
            fdiStatusService = null;
            fdiServiceMock = null;
        }
        
        [Test]
        public void HealthCheckStatusChangedNotifiesStatusAndHintChanged()
        {
            // Arrange
            bool connectedStatusChanged = false;
            bool connectedStatusHintChanged = false;

            IFdi firstFdi = MockRepository.GenerateStub<IFdi>();
            // The locator's IFdi lookup and IFdiService.Fdi both yield firstFdi, so whichever path
            // the service uses after FdiChanged leads to a stub that has a health check.
            serviceLocatorStub.Stub(i => i.GetService<IFdi>())
                .Return(firstFdi);
            
            // An unconfigured health-check stub keeps HealthCheck non-null, so the service can
            // read it or subscribe to it while handling FdiChanged.
            firstFdi.Stub(f => f.HealthCheck).Return(MockRepository.GenerateStub<IHealthCheck>());

            fdiServiceMock.Stub(f => f.Fdi).Return(firstFdi);

            fdiStatusService.ConnectedStatusChanged += (s, a) => connectedStatusChanged = true;
            fdiStatusService.ConnectedStatusHintChanged += (s, a) => connectedStatusHintChanged = true;

            // Act
            fdiServiceMock.Raise(fdis => fdis.FdiChanged += null, fdiServiceMock, EventArgs.Empty);

            // Assert
            Assert.IsTrue(connectedStatusChanged, "FdiService changed its provider but the FdiStatusService did not notify of a status change.");
            Assert.IsTrue(connectedStatusHintChanged, "FdiService changed its provider but the FdiStatusService did not notify of a status hint change.");
        }

        /// <summary>
        /// The cases fix the mapping from health status to ConnectedStatus: Changing gives
        /// NotActive, Ok gives Connected and Bad gives Error.
        /// </summary>
        [Test]
        [TestCase(HealthStatus.Changing, ConnectedStatus.NotActive)]
        [TestCase(HealthStatus.Ok, ConnectedStatus.Connected)]
        [TestCase(HealthStatus.Bad, ConnectedStatus.Error)]
        public void FdiStatusIsNotActive(HealthStatus healthStatus, ConnectedStatus expectedStatus)
        {
            // Arrange
            IFdi fdiStub = MockRepository.GenerateStub<IFdi>();

            IHealthCheck healthCheckStub = MockRepository.GenerateStub<IHealthCheck>();
            healthCheckStub.Stub(hc => hc.Status).Return(healthStatus);

            fdiStub.Stub(fm => fm.HealthCheck).Return(healthCheckStub);

            // Fdi is stubbed after Setup built the service, so the assertion holds only if
            // ConnectedStatus consults IFdiService.Fdi when the property is read.
            fdiServiceMock.Stub(s => s.Fdi).Return(fdiStub);

            Assert.AreEqual(expectedStatus, fdiStatusService.ConnectedStatus);
        }

        [Test]
        public void ConnectedStatusNotActiveWithNoFdi()
        {
            Assert.AreEqual(ConnectedStatus.NotActive, fdiStatusService.ConnectedStatus);           // ConnectedStatus is NotActive when fdi is null
        }

        [Test]
        public void EnsureStatusHintBasedOnConnectedStatus()
        {
            // Arrange
            string testAppName = "TestFdiApplication";

            IFdi fdiStub = MockRepository.GenerateStub<IFdi>();

            IHealthCheck healthCheckStub = MockRepository.GenerateStub<IHealthCheck>();
            healthCheckStub.Stub(hc => hc.Status).Return(HealthStatus.Ok);

            fdiStub.Stub(fm => fm.HealthCheck).Return(healthCheckStub);

            IAbout aboutInfoStub = MockRepository.GenerateStub<IAbout>();
            // Status Ok yields Connected, and the hint is expected to include this name. Only
            // containment is checked, so the wording around the name can vary.
            aboutInfoStub.Stub(a => a.ApplicationName).Return(testAppName);

            fdiStub.Stub(fm => fm.About).Return(aboutInfoStub);

            fdiServiceMock.Stub(s => s.Fdi).Return(fdiStub);

            // Act and Assert
            Assert.That(fdiStatusService.ConnectedStatusHint, Is.Not.Null.And.Not.Empty, "Status hint was empty or null when it should have a status for being connected");

            // Assert 
            Assert.IsTrue(fdiStatusService.ConnectedStatusHint.Contains(testAppName), "Status hint should contain the fdi app name when connected, but doesn't");
        }

        [Test]
        public void EnsureStatusHintBasedOnNotActiveStatus()
        {
            // Arrange
            string expectedHintText = "health status message";

            IFdi fdiStub = MockRepository.GenerateStub<IFdi>();

            IHealthCheck healthCheckStub = MockRepository.GenerateStub<IHealthCheck>();
            healthCheckStub.Stub(hc => hc.Hint).Return(expectedHintText);
            // Changing maps to NotActive, and with an Fdi present the hint must equal the health
            // check's own Hint text unchanged.
            healthCheckStub.Stub(hc => hc.Status).Return(HealthStatus.Changing);

            fdiStub.Stub(fm => fm.HealthCheck).Return(healthCheckStub);

            fdiServiceMock.Stub(s => s.Fdi).Return(fdiStub);

            // Act and Assert
            Assert.AreEqual(expectedHintText, fdiStatusService.ConnectedStatusHint, "Connected status hint expected to be the health status hint when fdi is not connected but there is an active fdi.");
        }


        [Test]
        public void FdiStatusChangeInvokesConnectedStatusChange()
        {
            // Arrange
            IHealthCheck healthCheckStub = MockRepository.GenerateStub<IHealthCheck>();
            healthCheckStub.Stub(hc => hc.Status).Return(HealthStatus.Ok);

            IFdi firstFdi = MockRepository.GenerateStub<IFdi>();
            fdiServiceMock.Stub(i => i.Fdi).Return(firstFdi);
            firstFdi.Stub(f => f.HealthCheck).Return(healthCheckStub);

            // Rebuilt after Fdi and HealthCheck are stubbed, because the Setup instance was
            // constructed while Fdi still returned null. Any subscription made during construction
            // now reaches healthCheckStub's events.
            fdiStatusService = new FdiStatusService();

            bool conntectedStatusChangedInvoked = false;
            fdiStatusService.ConnectedStatusChanged += (s, a) => conntectedStatusChangedInvoked = true;

            // Act
            healthCheckStub.Raise(i => i.StatusChanged += null, healthCheckStub, EventArgs.Empty);

            // Asert
            Assert.IsTrue(conntectedStatusChangedInvoked);
        }

        [Test]
        public void FdiStatusHintChangeInvokesConnectedStatusHintChange()
        {
            // Arrange
            IHealthCheck healthCheckStub = MockRepository.GenerateStub<IHealthCheck>();
            healthCheckStub.Stub(hc => hc.Status).Return(HealthStatus.Ok);

            IFdi firstFdi = MockRepository.GenerateStub<IFdi>();
            fdiServiceMock.Stub(i => i.Fdi).Return(firstFdi);
            firstFdi.Stub(f => f.HealthCheck).Return(healthCheckStub);

            // Rebuilt for the same reason as in the status test, so the HintChanged raised below
            // can reach a handler that the service attached to this health check.
            fdiStatusService = new FdiStatusService();

            bool conntectedStatusHintChangedInvoked = false;
            fdiStatusService.ConnectedStatusHintChanged += (s, a) => conntectedStatusHintChangedInvoked = true;

            // Act
            healthCheckStub.Raise(i => i.HintChanged += null, healthCheckStub, EventArgs.Empty);

            // Asert
            Assert.IsTrue(conntectedStatusHintChangedInvoked);
        }
    }
}
