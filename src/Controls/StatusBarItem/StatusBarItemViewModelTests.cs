/*
 * Checks that StatusBarItemViewModel refreshes its ConnectedStatus and ConnectedStatusHint when
 * the provider service raises ConnectedStatusChanged. Setup builds a chain of stubs: the service
 * container returns an analytics service, whose Current provider returns the provider service that
 * the tests control. A separate FDI service stub is placed on the plugin locator. Each test
 * creates the view model, stubs a new value on the provider service, raises the event and asserts
 * that the view model now reports something other than its original value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Maps.Analytics.Plugin.Services;
using Maps.Analytics.Plugin.Services.FdiService;
using Maps.Common.Services;
using Maps.Common.Services.ServiceContainer;
using Maps.Plugins.Interfaces.Services.AnalyticsService;
using Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider;
using Maps.Plugins.Interfaces.Services.ServiceLocator;
using NUnit.Framework;
using Rhino.Mocks;

namespace Maps.Analytics.Plugin.Controls.StatusBarItem
{
    [TestFixture]
    [Category("Wpf")]
    public class StatusBarItemViewModelTests
    {
        /// <summary>
        /// Only the locator is thread-static, because the AnalyticsServices lambda registered in
        /// the constructor reads it. The other fields are per-instance and are rebuilt in Setup.
        /// </summary>
        [ThreadStatic]
        private static IPluginsServiceLocator serviceLocatorStub;
        private IAnalyticsProviderService fdiStatusService;
        private IFdiService fdiService;
        private StatusBarItemViewModel statusBarItemViewModel;

        public StatusBarItemViewModelTests()
        {
            AnalyticsServices.SetLocationProvider(() => serviceLocatorStub);
        }

        [SetUp]
        public void Setup()
        {
            serviceLocatorStub = MockRepository.GenerateStub<IPluginsServiceLocator>();
            fdiService = MockRepository.GenerateStub<IFdiService>();
            fdiStatusService = MockRepository.GenerateStub<IAnalyticsProviderService>();

            serviceLocatorStub.Stub(s => s.GetService<IFdiService>()).Return(fdiService);
            // The view model reads the provider service through IAnalyticsService.Current.
            var analyticsService = MockRepository.GenerateStub<IAnalyticsService>();
            analyticsService.Stub(a => a.Current).Return(MockRepository.GenerateStub<IAnalyticsProvider>());
            // Current is already stubbed to return one provider instance, so this call stubs
            // ProviderService on that same instance.
            analyticsService.Current.Stub(p => p.ProviderService).Return(fdiStatusService);
            var serviceContainerStub = MockRepository.GenerateStub<IServiceContainer>();
            serviceContainerStub.Stub(s => s.GetService<IAnalyticsService>()).Return(analyticsService);
            // Unlike the locator, the container provider is registered again in every Setup. Its
            // lambda captures this test's local container stub.
            MapsServices.SetLocationProvider(() => serviceContainerStub);
        }

        [TearDown]
        public void TearDown()
        {
            serviceLocatorStub = null;
            statusBarItemViewModel = null;
        }

        /// <summary>
        /// Returns the first value from Enum.GetValues that differs from the input. With two
        /// members A and B, an input of A gives B and an input of B gives A.
        /// </summary>
        private ConnectedStatus GetADifferentConnectedStatus(ConnectedStatus connectedStatus)
        {
            IEnumerable<ConnectedStatus> connectedStatuses = Enum.GetValues(typeof(ConnectedStatus)).Cast<ConnectedStatus>();

            foreach (ConnectedStatus otherStatus in connectedStatuses)
            {
                if (otherStatus != connectedStatus)
                {
                    return otherStatus;
                }
            }

            // Reached only when no other enum value exists. The caller's AreNotEqual assertion
            // then fails unless the sole member differs from Connected.
            return ConnectedStatus.Connected;
        }

        [Test]
        public void StatusBarItemViewModelCreation()
        {
            // A smoke test that passes as long as construction does not throw.
            statusBarItemViewModel = new StatusBarItemViewModel();
        }

        [Test]
        public void ConnectedStatusChangedUpdatesConnectedStatus()
        {
            statusBarItemViewModel = new StatusBarItemViewModel();

            ConnectedStatus originalConnectedStatus = statusBarItemViewModel.ConnectedStatus;
            ConnectedStatus newConnectedStatus = GetADifferentConnectedStatus(originalConnectedStatus);

            Assert.AreNotEqual(originalConnectedStatus, newConnectedStatus);

            // The new value is stubbed after the original was read, so the view model can report
            // it only by re-reading after the event.
            fdiStatusService.Stub(f => f.ConnectedStatus).Return(newConnectedStatus);

            // In Rhino Mocks, the "+= null" expression only selects which event to raise. The
            // sender is the provider service and the arguments are empty.
            fdiStatusService.Raise(status => status.ConnectedStatusChanged += null, fdiStatusService, EventArgs.Empty);

            ConnectedStatus actualConnectedStatus = statusBarItemViewModel.ConnectedStatus;

            // The assertion checks that the value moved away from the original, not that it equals
            // newConnectedStatus.
            Assert.AreNotEqual(originalConnectedStatus, actualConnectedStatus);
        }

        [Test]
        public void ConnectedStatusChangedUpdatesConnectedStatusHint()
        {
            statusBarItemViewModel = new StatusBarItemViewModel();

            string originalConnectedStatusHint = statusBarItemViewModel.ConnectedStatusHint;
            // Appending "@" always yields a new string instance; a null original hint becomes "@".
            string newConnectedStatusHint = originalConnectedStatusHint + "@";

            // AreNotSame compares references rather than text.
            Assert.AreNotSame(originalConnectedStatusHint, newConnectedStatusHint);

            fdiStatusService.Stub(f => f.ConnectedStatusHint).Return(newConnectedStatusHint);

            fdiStatusService.Raise(status => status.ConnectedStatusChanged += null, fdiStatusService, EventArgs.Empty);

            string actualConnectedStatusHint = statusBarItemViewModel.ConnectedStatusHint;

            Assert.AreNotSame(originalConnectedStatusHint, actualConnectedStatusHint);
        }
    }
}
