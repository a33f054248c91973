/*
 * Tests AnalyticsLayerDataService against a ServiceContainer host holding the configuration
 * provider, the layers manager and a HostAnalyticsService whose provider is a Rhino Mocks stub
 * that reports IsAvailable. Layers are added, reset, deleted and exported through the real
 * LayersManagerService or the service itself. The tests then check the Nanomin data folder on
 * disk, the layer data the service keeps, and which dataset calls the stub received. The global
 * MapsServices and AnalyticsServices location providers point at this host and locator during a
 * test and are cleared in TearDown.
 */
using System;
using System.IO;
using FluentAssertions;
using Maps.Analytics.Plugin.Properties;
using Maps.Analytics.Plugin.Services.AnalyticsVisibleLayerPropertiesService;
using Maps.Analytics.Plugin.Services.NanominAppService;
using Maps.Common.Services;
using Maps.Common.Services.ServiceContainer;
using Maps.Plugins.Interfaces;
using Maps.Plugins.Interfaces.Services;
using Maps.Plugins.Interfaces.Services.AnalyticsService;
using Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider;
using Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.Dataset;
using Maps.Plugins.Services.AnalyticsService;
using Maps.Plugins.Services.Host;
using Maps.Plugins.Services.ServiceLocator;
using NUnit.Framework;
using Rhino.Mocks;

namespace Maps.Analytics.Plugin.Services.AnalyticsLayerDataService
{
    /// <summary>
    /// The layer-data lifecycle, built as AnalyticsPlugin builds it, over the stand-in host; the
    /// host's current analytics provider is a stub.
    /// </summary>
    [TestFixture]
    public class AnalyticsLayerDataServiceTests
    {
        private string root;
        private ConfigurationProvider configurationProvider;
        private LayersManagerService layersManager;
        private IAnalyticsProvider provider;
        private NanominLayerDataHelper layerDataHelper;
        private AnalyticsLayerDataService service;

        [SetUp]
        public void SetUp()
        {
            // A Guid per run keeps each test's project folder separate; TearDown deletes it
            // recursively.
            root = Path.Combine(Path.GetTempPath(), "AnalyticsLayerDataServiceTests_" + Guid.NewGuid());
            configurationProvider = new ConfigurationProvider(root);
            layersManager = new LayersManagerService();
            // A stub returns defaults for anything not configured (GetDataset gives null), so
            // tests only see the datasets they stub themselves.
            provider = MockRepository.GenerateStub<IAnalyticsProvider>();
            provider.Stub(p => p.IsAvailable).Return(true);
            var analyticsService = new HostAnalyticsService();
            analyticsService.SetAnalyticsProvider(provider);

            var host = new ServiceContainer();
            host.RegisterService<IConfigurationProvider>(() => configurationProvider);
            host.RegisterService<ILayersManagerService>(() => layersManager);
            host.RegisterService<IAnalyticsService>(() => analyticsService);
            var locator = new ServiceLocator();
            locator.RegisterService<IConfigurationProvider>(() => configurationProvider);
            // Installed before the service is created, so it can resolve these services through
            // the global providers as well as through host.
            MapsServices.SetLocationProvider(() => host);
            AnalyticsServices.SetLocationProvider(() => locator);

            layerDataHelper = new NanominLayerDataHelper(configurationProvider);
            // The helper works out Nanomin data paths from the same configuration provider the
            // tests check on disk.
            service = new AnalyticsLayerDataService(host, layerDataHelper);
        }

        [TearDown]
        public void TearDown()
        {
            AnalyticsServices.SetLocationProvider(null);
            MapsServices.SetLocationProvider(null);
            if (Directory.Exists(root))
            {
                Directory.Delete(root, true);
            }
        }

        /// <summary>
        /// Adds the layer through the layers manager and creates its Nanomin data folder, so a
        /// later deletion shows up as the folder being missing.
        /// </summary>
        private TileLayer AddTileLayerWithNanominData(string name)
        {
            var layer = layersManager.AddLayer(new TileLayer(name));
            Directory.CreateDirectory(layerDataHelper.GetDataPath(layer));
            return layer;
        }

        [Test]
        public void ResetDeletesNanominDataAndResetsTheLayersDataset()
        {
            var layer = AddTileLayerWithNanominData("Tiles");
            service.CreateLayerData(layer);
            var dataset = MockRepository.GenerateStub<IAnalyticsDataset>();
            // Stubbed for this layer and the current configuration provider. The reset must fetch
            // that dataset and call Reset on it.
            provider.Stub(p => p.GetDataset(layer, configurationProvider)).Return(dataset);

            // The reset goes through the layers manager rather than the service, so the assertions
            // check how the service reacts to the layers manager.
            layersManager.ResetTileLayer(layer);

            Directory.Exists(layerDataHelper.GetDataPath(layer)).Should().BeFalse();
            dataset.AssertWasCalled(d => d.Reset());
            service.GetLayerData(layer).Should().BeNull();
        }

        /// <summary>
        /// A removed tile layer without analytics data only loses its Nanomin folder; a removed
        /// annotation layer loses its fiducial data.
        /// </summary>
        [Test]
        public void RemovingLayersDropsTheirData()
        {
            var layer = AddTileLayerWithNanominData("Tiles");
            var annotationLayer = layersManager.AddLayer(new AnnotationLayer("Fiducials", PluginIds.AnalyticsPlugin));
            service.CreateFiducialDataForAnnotationLayer(annotationLayer);

            layersManager.DeleteLayer(layer);
            layersManager.DeleteLayer(annotationLayer);

            Directory.Exists(layerDataHelper.GetDataPath(layer)).Should().BeFalse();
            // Rhino Mocks returns the arguments of every GetDataset call whatever arguments were
            // passed, so an empty list means the deletions never asked for a dataset.
            Assert.IsEmpty(provider.GetArgumentsForCallsMadeOn(p => p.GetDataset(null, null)));
            service.GetFiducialDataForAnnotationLayer(annotationLayer).Should().BeNull();
        }

        /// <summary>
        /// Export copies the layer data into the target project, pointing at the target's own
        /// dataset, which takes the source dataset's content; a layer without data exports nothing.
        /// </summary>
        [Test]
        public void ExportCopiesLayerDataUnderTheTargetDataset()
        {
            // Registered through the global AnalyticsServices, which resolves from this test's
            // locator, and only in this test.
            AnalyticsServices.Register<IAnalyticsVisibleLayerPropertiesService>(() => MockRepository.GenerateStub<IAnalyticsVisibleLayerPropertiesService>());
            var targetProject = new ConfigurationProvider(Path.Combine(root, "Target"));
            var source = layersManager.AddLayer(new TileLayer("Source"));
            // The target layer is never added to the layers manager; it exists only as the key for
            // data in the target project.
            var target = new TileLayer("Target");
            var sourceData = service.CreateLayerData(source);
            sourceData.SampleName = "Ore 7";
            // A random id, so the target's id can be shown to come from the target dataset and not
            // from the source.
            sourceData.FdiDatasetId = Guid.NewGuid();
            var sourceDataset = MockRepository.GenerateStub<IAnalyticsDataset>();
            var targetDataset = MockRepository.GenerateStub<IAnalyticsDataset>();
            var targetDatasetId = Guid.NewGuid();
            targetDataset.Stub(d => d.Id).Return(targetDatasetId);
            provider.Stub(p => p.GetDataset(source, configurationProvider)).Return(sourceDataset);
            provider.Stub(p => p.GetDataset(target, targetProject)).Return(targetDataset);

            // A layer with no analytics data exports nothing: the target project still has no data
            // for target afterwards.
            service.OnExportLayer(new TileLayer("No data"), target, targetProject);
            targetProject.GetLayerData<AnalyticsLayerData>(PluginIds.AnalyticsPlugin, target).Should().BeNull();

            service.OnExportLayer(source, target, targetProject);

            var targetData = targetProject.GetLayerData<AnalyticsLayerData>(PluginIds.AnalyticsPlugin, target);
            targetData.SampleName.Should().Be("Ore 7");
            targetData.FdiDatasetId.Should().Be(targetDatasetId);
            // The target dataset takes the source dataset's content through Copy.
            targetDataset.AssertWasCalled(d => d.Copy(sourceDataset));
            // The source data keeps its own id, so export wrote separate data for the target and
            // did not change the source's object.
            sourceData.FdiDatasetId.Should().NotBe(targetDatasetId);
        }
    }
}
