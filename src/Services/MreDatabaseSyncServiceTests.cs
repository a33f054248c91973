using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Fei.Applications.NanoMineral.BasicTypes.Models;
using Fei.Applications.NanoMineral.Database;
using Fei.Applications.NanoMineral.Database.Fluent3;
using FluentAssertions;
using Maps.Analytics.Plugin.Common;
using Maps.Analytics.Plugin.Services.MreDatabaseService;
using Maps.Analytics.Plugin.Services.NanominWcfService;
using Maps.Common.Services;
using Maps.Common.Services.ServiceContainer;
using Maps.Plugins.Services.Host;
using Maps.Plugins.Services.ServiceLocator;
using Maps.Stubs.Devices;
using NanoMineralModel.MineralDatabase;
using NUnit.Framework;
using Rhino.Mocks;

namespace Maps.Analytics.Plugin.Services
{
    /// <summary>
    /// The MRE database sync and the recipe list, joined as SetupNanominService joins them,
    /// against the stand-in Nanomin server. The local database goes to a temporary data folder.
    /// </summary>
    [TestFixture]
    public class MreDatabaseSyncServiceTests
    {
        private static readonly SystemConfiguration Sem = new SystemConfiguration("SEM", "EDS", 15);

        private string root;
        private string serverDb;
        private string previousDataHome;
        private INanominWcfService wcf;
        private bool connected;
        private NanominAppService.NanominAppService nanominAppService;
        private MreDatabaseSyncService syncService;
        private RecipeService.RecipeService recipeService;
        private int dbChanges;
        private SemaphoreSlim recipeNamesChanged;

        [SetUp]
        public void SetUp()
        {
            root = Path.Combine(Path.GetTempPath(), "MreDatabaseSyncServiceTests_" + Guid.NewGuid());
            dbChanges = 0;
            recipeNamesChanged = new SemaphoreSlim(0);
            Directory.CreateDirectory(root);
            previousDataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(root, "data"));
            var locator = new ServiceLocator();
            AnalyticsServices.SetLocationProvider(() => locator);
            MapsServices.SetLocationProvider(() => new ServiceContainer());

            serverDb = Path.Combine(root, "server.db");
            SaveServerDb(new Recipe("Granite", Sem, new[] { "Quartz" }), new Recipe("basalt", Sem, new[] { "Olivine" }));
            var server = new NanominServer(serverDb);
            connected = false;
            wcf = MockRepository.GenerateStub<INanominWcfService>();
            wcf.Stub(w => w.IsConnected).WhenCalled(c => c.ReturnValue = connected).Return(false);
            wcf.Stub(w => w.Nanomin).Return(server);

            nanominAppService = new NanominAppService.NanominAppService(wcf, MockRepository.GenerateStub<INetworkToUncPathConverter>(), new DispatcherService());
            syncService = new MreDatabaseSyncService(nanominAppService);
            var mreDatabaseService = new MreDatabaseService.MreDatabaseService(new MreDatabaseAccessorFactory(new NearbyMineralFinderServiceAsNullOnly()), syncService);
            recipeService = new RecipeService.RecipeService(mreDatabaseService, nanominAppService);
            syncService.DbChanged += (s, e) => dbChanges++;
            recipeService.RecipeNamesChanged += (s, e) => recipeNamesChanged.Release();
        }

        [TearDown]
        public void TearDown()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", previousDataHome);
            AnalyticsServices.SetLocationProvider(null);
            MapsServices.SetLocationProvider(null);
            Directory.Delete(root, true);
        }

        private void SaveServerDb(params Recipe[] recipes)
        {
            var content = new XRayDatabaseContent();
            content.Recipes.AddRange(recipes);
            content.Save(serverDb);
        }

        private void SetConnected(bool isConnected)
        {
            connected = isConnected;
            wcf.Raise(w => w.IsConnectedChanged += null, wcf, EventArgs.Empty);
        }

        /// <summary>
        /// Both the connection and the database change refresh the recipe list (two refreshes).
        /// </summary>
        private void WaitForRecipeRefreshes(int count)
        {
            for (var i = 0; i < count; i++)
            {
                recipeNamesChanged.Wait(TimeSpan.FromSeconds(10)).Should().BeTrue("the recipe list is refreshed");
            }
        }

        /// <summary>
        /// Connecting downloads the server's database over the local reference database and the
        /// recipe names follow it, sorted without regard to case; a lost connection keeps them.
        /// </summary>
        [Test]
        public void ConnectingDownloadsTheDatabaseAndRefreshesRecipeNames()
        {
            SetConnected(true);
            WaitForRecipeRefreshes(2);

            recipeService.RecipeNames.Should().Equal("basalt", "Granite");

            SetConnected(false);
            WaitForRecipeRefreshes(1);
            recipeService.RecipeNames.Should().Equal("basalt", "Granite");
        }

        /// <summary>
        /// The database is fetched again only when the server's hash differs from the last one fetched.
        /// </summary>
        [Test]
        public void SyncDownloadsOnlyWhenTheServerDatabaseChanged()
        {
            SetConnected(true);
            WaitForRecipeRefreshes(2);

            syncService.SyncMreDatabase();
            dbChanges.Should().Be(1);

            SaveServerDb(new Recipe("Skarn", Sem, new[] { "Garnet" }));
            syncService.SyncMreDatabase();
            dbChanges.Should().Be(2);
            WaitForRecipeRefreshes(1);
            recipeService.RecipeNames.Should().Equal("Skarn");
        }

        /// <summary>
        /// A failed sync is reported and forgets the local hash, so the next sync downloads again
        /// even though the server's database did not change; without a connection it refuses.
        /// </summary>
        [Test]
        public void FailedSyncForcesTheNextDownload()
        {
            SetConnected(true);
            WaitForRecipeRefreshes(2);
            var content = File.ReadAllBytes(serverDb);

            File.Delete(serverDb);
            var failure = Assert.Throws<Exception>(() => syncService.SyncMreDatabase());
            failure.InnerException.Should().BeOfType<FileNotFoundException>();

            File.WriteAllBytes(serverDb, content);
            syncService.SyncMreDatabase();
            dbChanges.Should().Be(2);

            connected = false;
            Assert.Throws<InvalidOperationException>(() => syncService.SyncMreDatabase());
        }
    }
}
