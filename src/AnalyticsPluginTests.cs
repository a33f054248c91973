/*
 * Tests for AnalyticsPlugin that point the plugin's two static service lookups, AnalyticsServices
 * and MapsServices, at per-test fields, so each test can swap in Rhino Mocks stubs or real
 * containers before it touches the plugin. Setup builds fresh stubs and a new plugin for each
 * test, and TearDown clears them again. The first group of tests checks identity, licence state
 * and the forwarding done by Close, using stubs only. The later group runs Initialize against a
 * real ServiceContainer over a temporary folder, to check legacy mineralogy migration and which
 * services exist without a licence, and deletes that folder in a finally block.
 */
using System;
using System.ComponentModel.Composition;
using System.IO;
using FluentAssertions;
using Maps.Analytics.Plugin.PublicServices.AnalyticsProvider;
using Maps.Analytics.Plugin.Services;
using Maps.Analytics.Plugin.Services.AnalyticsLayerExportHandler;
using Maps.Analytics.Plugin.Services.ConfigurationService;
using Maps.Analytics.Plugin.Services.NanominAppService;
using Maps.Analytics.Plugin.Services.FdiService;
using Maps.Analytics.Plugin.Services.VeloxService;
using Maps.Common.Services;
using Maps.Common.Services.ServiceContainer;
using Maps.Licensing;
using Maps.Licensing.Interfaces;
using Maps.Plugins.Interfaces;
using Maps.Plugins.Interfaces.Services.AnalyticsService;
using Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider;
using Maps.Plugins.Services.AnalyticsService;
using Maps.Plugins.Services.Host;
using Maps.Plugins.Services.ServiceLocator;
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
        /// <summary>
        /// Static so the lambdas registered in the constructor read whatever instance the current
        /// test assigned; reassigning these fields changes what the plugin resolves without
        /// registering the providers again.
        /// </summary>
        private static IPluginsServiceLocator serviceLocatorStub;
        private static IServiceContainer serviceContainerStub;

        private ISelectionService selectionService;
        private IMenuPopulationService menuPopulationService;

        private AnalyticsPlugin analyticsPlugin;

        /// <summary>
        /// The providers return the fields lazily, so the plugin sees each field's value at lookup
        /// time. Tests must therefore set the fields before they use plugin members.
        /// </summary>
        public AnalyticsPluginTests()
        {
            AnalyticsServices.SetLocationProvider(() => serviceLocatorStub);
            MapsServices.SetLocationProvider(() => serviceContainerStub);
        }

        [SetUp]
        public void Setup()
        {
            // Fresh stubs per test keep stubbed returns from leaking between tests.
            serviceLocatorStub = MockRepository.GenerateStub<IPluginsServiceLocator>();
            serviceContainerStub = MockRepository.GenerateStub<IServiceContainer>();

            selectionService = MockRepository.GenerateStub<ISelectionService>();
            menuPopulationService = MockRepository.GenerateStub<IMenuPopulationService>();

            // Rhino stubs return null for unstubbed calls, so only these two services resolve
            // through MapsServices unless a test stubs more.
            serviceContainerStub.Stub(s => s.GetService<ISelectionService>()).Return(selectionService);
            serviceContainerStub.Stub(s => s.GetService<IMenuPopulationService>()).Return(menuPopulationService);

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

        [Test]
        public void CheckLicenseStateFalseWhenNoLicense()
        {
            // Both SelectAnalytics_V0 and Mineralogy_V0 map to this option, which reports
            // IsActivated as false, so neither licence is active.
            var licenseOption = MockRepository.GenerateMock<ILicenseOption>();
            licenseOption.Stub(l => l.IsActivated).Return(false);

            var licenseService = MockRepository.GenerateStub<ILicenseService>();
            licenseService.Stub(l => l.GetLicense(LicenseOptionName.SelectAnalytics_V0)).Return(licenseOption);
            licenseService.Stub(l => l.GetLicense(LicenseOptionName.Mineralogy_V0)).Return(licenseOption);

            // Registered on the locator that AnalyticsServices hands out, which is where the
            // plugin's licence lookup lands.
            serviceLocatorStub.Stub(s => s.GetService<ILicenseService>()).Return(licenseService);

            Assert.IsFalse(analyticsPlugin.Active, "analytics plugin not licensed but is marked as active.");
            Assert.IsFalse(analyticsPlugin.IsLicensed, "analytics plugin is not licensed but is marked as licensed.");
        }

        [Test]
        public void CheckLicenseStateTrueWhenLicensed()
        {
            var licenseOption = MockRepository.GenerateMock<ILicenseOption>();
            licenseOption.Stub(l => l.IsActivated).Return(true);

            var licenseService = MockRepository.GenerateStub<ILicenseService>();
            // Only SelectAnalytics_V0 is stubbed, and a Mineralogy_V0 lookup returns null. The
            // test still expects Active and IsLicensed to be true with just this one licence.
            licenseService.Stub(l => l.GetLicense(LicenseOptionName.SelectAnalytics_V0)).Return(licenseOption);

            serviceLocatorStub.Stub(s => s.GetService<ILicenseService>()).Return(licenseService);

            Assert.IsTrue(analyticsPlugin.Active, "analytics plugin licensed but is marked as not active.");
            Assert.IsTrue(analyticsPlugin.IsLicensed, "analytics plugin is licensed but is marked as not licensed.");
        }

        [Test]
        public void EnsureCloseCalledOnFdiWhenPluginClosed()
        {
            var closeCalledOnFdi = false;

            var closedFdi = MockRepository.GenerateStub<IFdiService>();
            // WhenCalled sets a local flag, so the call can be asserted without a strict mock.
            closedFdi.Stub(f => f.CloseFdi()).WhenCalled(_ => closeCalledOnFdi = true);

            serviceLocatorStub.Stub(s => s.GetService<IFdiService>()).Return(closedFdi);
            // A Velox stub is registered as well, because Close also reaches the Velox service, as
            // CloseDisconnectsVelox shows.
            serviceLocatorStub.Stub(s => s.GetService<IVeloxService>()).Return(MockRepository.GenerateStub<IVeloxService>());

            analyticsPlugin.Close();

            Assert.IsTrue(closeCalledOnFdi, "analytics plugins should forward the close call to the fdi service when it is closed");
        }       

        /// <summary>
        /// Initialize with the stand-in host (it refuses every licence) in a fresh folder. Under Mono
        /// the views made in RegisterControls cannot load (no PresentationFramework), so Initialize
        /// stops there; what it did before that (migration, services) is what the tests check.
        /// </summary>
        private PopulationService InitializeWithStandInHost(string root, params string[] legacyDirNames)
        {
            // The same PopulationService is returned for both IUIPopulationService and
            // IMenuPopulationService. Whatever the plugin adds through either interface therefore
            // lands in one object that the caller can inspect.
            var population = new PopulationService();
            var host = new ServiceContainer();
            // Given the temp root, the folder name "Maps" and the legacy names, the migration
            // tests expect the mineralogy folder under root/Maps and place legacy copies under
            // root/<legacy name>.
            host.RegisterService<IConfigurationProvider>(() => new ConfigurationProvider(root, "Maps", legacyDirNames));
            host.RegisterService<ILicenseService>(() => new LicenseService());
            host.RegisterService<ISelectionService>(() => new SelectionService());
            host.RegisterService<ILayersManagerService>(() => new LayersManagerService());
            host.RegisterService<IAnalyticsService>(() => new HostAnalyticsService());
            host.RegisterService<IUIPopulationService>(() => population);
            host.RegisterService<IMenuPopulationService>(() => population);
            // Assigning the fields sends MapsServices to this real container and AnalyticsServices
            // to an empty real ServiceLocator, replacing the Setup stubs.
            serviceContainerStub = host;
            serviceLocatorStub = new ServiceLocator();

            try
            {
                // Any exception other than a FileNotFoundException or TypeLoadException whose
                // message mentions PresentationFramework propagates and fails the test.
                analyticsPlugin.Initialize(host);
            }
            catch (Exception e) when ((e is FileNotFoundException || e is TypeLoadException) && e.Message.Contains("PresentationFramework"))
            {
                // Mono: the first use of a view fails, later ones fail to load the view's type.
            }

            return population;
        }

        /// <summary>
        /// Creates the folder and any missing parents. When fileName is given, it also writes a
        /// marker file whose content is its own name. The path is returned so that calls can nest
        /// inside Path.Combine.
        /// </summary>
        private static string NewFolder(string path, string fileName = null)
        {
            Directory.CreateDirectory(path);
            if (fileName != null)
            {
                File.WriteAllText(Path.Combine(path, fileName), fileName);
            }

            return path;
        }

        [Test]
        public void InitializeCopiesOnlyTheFirstLegacyMineralogyFolderFound()
        {
            // A Guid suffix gives each run its own root, and the finally block deletes it
            // recursively.
            var root = NewFolder(Path.Combine(Path.GetTempPath(), "AnalyticsPluginTests_" + Guid.NewGuid()));
            // V1 has no mineralogy folder, so the search must pass over it. V2 is the first legacy
            // folder that has one and V3 is the second, so only V2's Sub/first.txt should reach
            // root/Maps.
            NewFolder(Path.Combine(root, "V1"));
            NewFolder(Path.Combine(root, "V2", AnalyticsPlugin.MineralogyFolderName, "Sub"), "first.txt");
            NewFolder(Path.Combine(root, "V3", AnalyticsPlugin.MineralogyFolderName), "second.txt");
            try
            {
                InitializeWithStandInHost(root, "V1", "V2", "V3");

                var mineralogy = Path.Combine(root, "Maps", AnalyticsPlugin.MineralogyFolderName);
                analyticsPlugin.MineralogySystemDataDir.Should().Be(mineralogy);
                File.Exists(Path.Combine(mineralogy, "Sub", "first.txt")).Should().BeTrue("the first legacy mineralogy folder is copied with its sub-folders");
                File.Exists(Path.Combine(mineralogy, "second.txt")).Should().BeFalse("later legacy folders are ignored");
            }
            finally
            {
                Directory.Delete(root, true);
            }
        }

        [Test]
        public void InitializeLeavesAnExistingMineralogyFolderAsItIs()
        {
            var root = NewFolder(Path.Combine(Path.GetTempPath(), "AnalyticsPluginTests_" + Guid.NewGuid()));
            // The target root/Maps mineralogy folder already exists and is empty while V1 holds
            // old.txt. Expecting the target to stay empty shows that migration does not copy into
            // an existing folder.
            NewFolder(Path.Combine(root, "Maps", AnalyticsPlugin.MineralogyFolderName));
            NewFolder(Path.Combine(root, "V1", AnalyticsPlugin.MineralogyFolderName), "old.txt");
            try
            {
                InitializeWithStandInHost(root, "V1");

                Directory.GetFiles(Path.Combine(root, "Maps", AnalyticsPlugin.MineralogyFolderName)).Should().BeEmpty();
            }
            finally
            {
                Directory.Delete(root, true);
            }
        }

        /// <summary>
        /// Without a licence only the ungated parts are set up: no provider for the host, no
        /// mineralogy services, job engine or workflows, but the layer export handler is added.
        /// </summary>
        [Test]
        public void InitializeWithoutLicenceSetsUpOnlyTheUngatedParts()
        {
            var root = NewFolder(Path.Combine(Path.GetTempPath(), "AnalyticsPluginTests_" + Guid.NewGuid()));
            try
            {
                // No legacy names are passed, so migration has nothing to copy.
                var population = InitializeWithStandInHost(root);

                MapsServices.GetService<ILayerExportHandler>().Should().BeOfType<AnalyticsLayerExportHandler>();
                AnalyticsServices.Get<IConfigurationService>().Should().NotBeNull();
                AnalyticsServices.Get<IFdiAnalyticsProvider>().Should().BeNull();
                AnalyticsServices.Get<INanominAppService>().Should().BeNull();
                MapsServices.GetService<IAnalyticsService>().Current.Should().BeNull();
                population.JobEngines.Should().BeEmpty();
                analyticsPlugin.GetWorkflows().Should().BeEmpty();
                analyticsPlugin.GetService<IFdiService>().Should().BeNull();
            }
            finally
            {
                Directory.Delete(root, true);
            }
        }

        /// <summary>
        /// Close also ends a live Velox connection (the real service, connected to the stand-in
        /// Velox).
        /// </summary>
        [Test]
        public void CloseDisconnectsVelox()
        {
            var root = NewFolder(Path.Combine(Path.GetTempPath(), "AnalyticsPluginTests_" + Guid.NewGuid()));
            try
            {
                // Fresh real containers replace the stubs, and services are registered directly on
                // AnalyticsServices instead of through Initialize.
                serviceLocatorStub = new ServiceLocator();
                serviceContainerStub = new ServiceContainer();
                AnalyticsServices.Register<IConfigurationProvider>(() => new ConfigurationProvider(root));
                AnalyticsServices.Register<ILicenseService>(() => new LicenseService());
                AnalyticsServices.Register<IConfigurationService>(() => new ConfigurationService());
                // FDI is a stub because Close forwards to it, as
                // EnsureCloseCalledOnFdiWhenPluginClosed checks.
                AnalyticsServices.Register<IFdiService>(() => MockRepository.GenerateStub<IFdiService>());
                var velox = new VeloxService();
                // The captured instance means the registration returns the same object that the
                // test connects and later inspects.
                AnalyticsServices.Register<IVeloxService>(() => velox);
                // Connecting first gives Close a live connection to end. Afterwards IsActive must
                // be false and ConnectedStatus must be Disabled.
                velox.Connect();

                analyticsPlugin.Close();

                velox.IsActive.Should().BeFalse();
                velox.ConnectedStatus.Should().Be(ConnectedStatus.Disabled);
            }
            finally
            {
                Directory.Delete(root, true);
            }
        }
    }
}
