/*
 * Tests NanominAppService against a stubbed WCF connection whose IsConnected reads the fixture's
 * connected field and whose Nanomin property returns a NanominServer over a temporary file. SetUp
 * installs fresh service locators, so a registration made in one test, such as the recipe service,
 * does not reach the next; TearDown resets both providers and deletes the file. SetConnected
 * changes the field before raising IsConnectedChanged, so the service's handlers read the new
 * state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using FluentAssertions;
using Maps.Analytics.Plugin.Common;
using Maps.Analytics.Plugin.Services.NanominWcfService;
using Maps.Analytics.Plugin.Services.RecipeService;
using Maps.Common.Services;
using Maps.Common.Services.ServiceContainer;
using Maps.Plugins.Services.Host;
using Maps.Plugins.Services.ServiceLocator;
using Maps.Stubs.Devices;
using NUnit.Framework;
using Rhino.Mocks;

namespace Maps.Analytics.Plugin.Services.NanominAppService
{
    /// <summary>
    /// The Nanomin connection state and calls. The WCF channel cannot open under Mono, so the
    /// connection is a stub whose service is the stand-in server itself.
    /// </summary>
    [TestFixture]
    public class NanominAppServiceTests
    {
        private ServiceLocator locator;
        private INanominWcfService wcf;
        private NanominServer server;
        private NanominAppService nanominAppService;
        /// <summary>
        /// Read by the IsConnected stub on every call, so flipping it changes what the service sees
        /// without stubbing again.
        /// </summary>
        private bool connected;
        private string mreDbPath;

        [SetUp]
        public void SetUp()
        {
            locator = new ServiceLocator();
            AnalyticsServices.SetLocationProvider(() => locator);
            MapsServices.SetLocationProvider(() => new ServiceContainer());

            // GetTempFileName creates an empty file, and the server uses its path as the MRE
            // database; TearDown deletes it.
            mreDbPath = Path.GetTempFileName();
            server = new NanominServer(mreDbPath);
            connected = false;
            wcf = MockRepository.GenerateStub<INanominWcfService>();
            // Return(false) only completes the stub setup; WhenCalled replaces the value with the
            // current connected field on each read.
            wcf.Stub(w => w.IsConnected).WhenCalled(c => c.ReturnValue = connected).Return(false);
            wcf.Stub(w => w.Nanomin).Return(server);

            var pathConverter = MockRepository.GenerateStub<INetworkToUncPathConverter>();
            // Any argument comes back prefixed with a UNC share, e.g. "Project/Tile A.mmd" becomes
            // "\\server\Project/Tile A.mmd", which the expected run string below is built from.
            pathConverter.Stub(p => p.Convert(null)).IgnoreArguments().WhenCalled(c => c.ReturnValue = "\\\\server\\" + c.Arguments[0]).Return(null);
            nanominAppService = new NanominAppService(wcf, pathConverter, new DispatcherService());
        }

        [TearDown]
        public void TearDown()
        {
            AnalyticsServices.SetLocationProvider(null);
            MapsServices.SetLocationProvider(null);
            File.Delete(mreDbPath);
        }

        private void SetConnected(bool isConnected)
        {
            // The field must change before the event is raised, because handlers read IsConnected
            // from the stub while handling it.
            connected = isConnected;
            wcf.Raise(w => w.IsConnectedChanged += null, wcf, EventArgs.Empty);
        }

        /// <summary>
        /// Subscribers see the installed flag of the new connection state; a lost connection clears it.
        /// </summary>
        [Test]
        public void ConnectionChangeRefreshesInstalledFlagBeforeTellingSubscribers()
        {
            var seen = new List<bool>();
            // Records the installed flag at the moment each change is announced, so the order of
            // refresh and notification shows in the list.
            nanominAppService.IsConnectedToNanominWcfServiceChanged += (s, e) => seen.Add(nanominAppService.IsNanominInstalled);

            SetConnected(true);
            SetConnected(false);

            seen.Should().Equal(true, false);
        }

        /// <summary>
        /// A run starts only for a recipe in the recipe list and only while connected, with the
        /// project file converted to its network path.
        /// </summary>
        [Test]
        public void TriggerClassificationStartsRunForKnownRecipeWhileConnected()
        {
            var recipeService = MockRepository.GenerateStub<IRecipeService>();
            recipeService.Stub(r => r.RecipeNames).Return(new List<string> { "Granite" });
            // The recipe list reaches the service only through this registration in the per-test
            // locator.
            AnalyticsServices.Register<IRecipeService>(() => recipeService);

            SetConnected(true);
            nanominAppService.TriggerClassification("Project", "Basalt", "Tile A");
            server.StartedRuns.Should().BeEmpty("an unknown recipe is skipped");

            nanominAppService.TriggerClassification("Project", "Granite", "Tile A");
            var mmd = "\\\\server\\" + Path.Combine("Project", "Tile A.mmd");
            // Expected arguments: the quoted network path of the tile's .mmd file, -r with the
            // recipe, -t with the tile name, then the fixed -q -s -f flags.
            server.StartedRuns.Should().Equal("\"" + mmd + "\" -r \"Granite\" -t \"Tile A\" -q -s -f");

            SetConnected(false);
            nanominAppService.TriggerClassification("Project", "Granite", "Tile B");
            server.StartedRuns.Should().HaveCount(1, "nothing is started without a connection");
        }

        [Test]
        public void MreDatabaseCallsNeedAConnection()
        {
            // Both database calls throw before any connection has been reported.
            Assert.Throws<InvalidOperationException>(() => nanominAppService.GetMreDatabaseHash());
            Assert.Throws<InvalidOperationException>(() => nanominAppService.GetMreDatabaseAsStream());

            SetConnected(true);
            // Once connected, the hash is the server's own value, passed through unchanged.
            nanominAppService.GetMreDatabaseHash().Should().Be(server.GetMreDbHash());
        }
    }
}
