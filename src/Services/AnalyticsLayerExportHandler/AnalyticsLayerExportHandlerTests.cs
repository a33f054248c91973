/*
 * Checks that AnalyticsLayerExportHandler copies no analytics layer data to another project. The
 * single test builds its host and locator inline, registers a LicenseService and the layer data
 * service in the locator, and gives a source layer data with a sample name. It then exports that
 * layer to a target layer in a second temporary project and expects the target project to have no
 * AnalyticsLayerData for the target.
 */
using System;
using System.IO;
using FluentAssertions;
using Maps.Analytics.Plugin.Properties;
using Maps.Analytics.Plugin.Services.AnalyticsLayerDataService;
using Maps.Analytics.Plugin.Services.NanominAppService;
using Maps.Common.Services;
using Maps.Common.Services.ServiceContainer;
using Maps.Licensing;
using Maps.Licensing.Interfaces;
using Maps.Plugins.Interfaces.Services;
using Maps.Plugins.Services.AnalyticsService;
using Maps.Plugins.Services.Host;
using Maps.Plugins.Services.ServiceLocator;
using NUnit.Framework;

namespace Maps.Analytics.Plugin.Services.AnalyticsLayerExportHandler
{
    /// <summary>
    /// Exporting a layer to another project. The stand-in host refuses the mineralogy
    /// classification licence, so only the refusal can be seen through the handler.
    /// </summary>
    [TestFixture]
    public class AnalyticsLayerExportHandlerTests
    {
        /// <summary>
        /// Clears the global location providers the test installs, so later fixtures do not resolve
        /// from this test's host and locator.
        /// </summary>
        [TearDown]
        public void TearDown()
        {
            AnalyticsServices.SetLocationProvider(null);
            MapsServices.SetLocationProvider(null);
        }

        [Test]
        public void ExportWithoutLicenceCopiesNothing()
        {
            var configurationProvider = new ConfigurationProvider(Path.Combine(Path.GetTempPath(), "AnalyticsLayerExportHandlerTests_" + Guid.NewGuid()));
            var layersManager = new LayersManagerService();
            var host = new ServiceContainer();
            host.RegisterService<IConfigurationProvider>(() => configurationProvider);
            host.RegisterService<ILayersManagerService>(() => layersManager);
            var locator = new ServiceLocator();
            locator.RegisterService<ILicenseService>(() => new LicenseService());
            locator.RegisterService<IConfigurationProvider>(() => configurationProvider);
            MapsServices.SetLocationProvider(() => host);
            AnalyticsServices.SetLocationProvider(() => locator);
            // Created after both location providers are installed, then registered in the locator.
            // The handler is built with no arguments below and reaches services only through these
            // global providers.
            var layerDataService = new AnalyticsLayerDataService.AnalyticsLayerDataService(host, new NanominLayerDataHelper(configurationProvider));
            locator.RegisterService<IAnalyticsLayerDataService>(() => layerDataService);
            var source = layersManager.AddLayer(new TileLayer("Source"));
            // A sample name is set so that any copied data would carry a visible value.
            layerDataService.CreateLayerData(source).SampleName = "Ore 7";
            var target = new TileLayer("Target");
            var targetProject = new ConfigurationProvider(Path.Combine(Path.GetTempPath(), "AnalyticsLayerExportHandlerTests_" + Guid.NewGuid()));

            new AnalyticsLayerExportHandler().OnExportLayer(source, target, targetProject);

            // Null means no layer data was written under the target in the target project.
            targetProject.GetLayerData<AnalyticsLayerData>(PluginIds.AnalyticsPlugin, target).Should().BeNull();
        }
    }
}
