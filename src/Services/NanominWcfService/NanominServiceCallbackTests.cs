/*
 * Tests NanominServiceCallback, which is built without arguments and so reaches its collaborators
 * through the two static providers: the logging service comes from the Maps container, the sync
 * service from the analytics locator. SetUp fills both before constructing the callback, and
 * TearDown clears them so later fixtures do not resolve these stubs.
 */
using System;
using Maps.Common.Services;
using Maps.Common.Services.Logging;
using Maps.Common.Services.ServiceContainer;
using Maps.Plugins.Services.ServiceLocator;
using NUnit.Framework;
using Rhino.Mocks;

namespace Maps.Analytics.Plugin.Services.NanominWcfService
{
    /// <summary>
    /// What the Nanomin server calls back: its logs go to the host's log, a database change
    /// starts a sync.
    /// </summary>
    [TestFixture]
    public class NanominServiceCallbackTests
    {
        private ILoggingService loggingService;
        private IMreDatabaseSyncService syncService;
        private NanominServiceCallback callback;

        [SetUp]
        public void SetUp()
        {
            loggingService = MockRepository.GenerateStub<ILoggingService>();
            syncService = MockRepository.GenerateStub<IMreDatabaseSyncService>();
            var container = new ServiceContainer();
            container.AddService(loggingService);
            var locator = new ServiceLocator();
            locator.RegisterService<IMreDatabaseSyncService>(() => syncService);
            MapsServices.SetLocationProvider(() => container);
            AnalyticsServices.SetLocationProvider(() => locator);
            // Constructed after both providers are set, so any lookup it makes finds the stubs.
            callback = new NanominServiceCallback();
        }

        [TearDown]
        public void TearDown()
        {
            AnalyticsServices.SetLocationProvider(null);
            MapsServices.SetLocationProvider(null);
        }

        [Test]
        public void ServerLogsAreForwardedWithTheirLevel()
        {
            var warning = new TimeoutException("slow");
            var error = new InvalidOperationException("broken");

            callback.OnInfo("started", "Nanomin");
            callback.OnWarn("late", warning, "Nanomin");
            callback.OnError("failed", error, "Nanomin");

            loggingService.AssertWasCalled(l => l.LogInfo("started", "Nanomin"));
            // The callback receives message, exception, originator, while the logging service
            // takes message, originator, exception; the assertion checks that reordering.
            loggingService.AssertWasCalled(l => l.LogWarning("late", "Nanomin", warning));
            loggingService.AssertWasCalled(l => l.LogError("failed", "Nanomin", error));
        }

        [Test]
        public void MreDatabaseChangeStartsASync()
        {
            callback.OnMreDatabaseChange();

            // The change notice carries no data, so the only effect checked is that a sync is
            // requested.
            syncService.AssertWasCalled(s => s.SyncMreDatabase());
        }
    }
}
