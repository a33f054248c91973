/*
 * Tests VeloxAnalyticsProvider end to end. SetUp builds a fresh service container (host) and
 * service locator (local) that share one configuration provider, layers manager, analytics service
 * and job director, then connects the VeloxService resolved from the locator, installs a new
 * provider as the analytics service's provider, and adds one tile layer named "Scan". Each test
 * takes datasets for that layer from the provider and checks health, acquisition output, refused
 * operations or availability after closing. TearDown closes the service and deletes the temporary
 * project root.
 */
using System;
using System.Collections.Generic;
using System.IO;
using FluentAssertions;
using Maps.Analytics.Plugin.PublicServices.AnalyticsProvider.Dataset;
using Maps.Analytics.Plugin.Services;
using Maps.Analytics.Plugin.Services.AnalyticsDatasetStorageService;
using Maps.Analytics.Plugin.Services.AnalyticsLayerDataService;
using Maps.Analytics.Plugin.Services.ConfigurationService;
using Maps.Analytics.Plugin.Services.NanominAppService;
using Maps.Analytics.Plugin.Services.TemplateService;
using Maps.Analytics.Plugin.Services.VeloxService;
using Maps.Common.Services;
using Maps.Common.Services.ServiceContainer;
using Maps.Licensing;
using Maps.Licensing.Interfaces;
using Maps.Plugins.Interfaces;
using Maps.Plugins.Interfaces.Services;
using Maps.Plugins.Interfaces.Services.AnalyticsService;
using Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider;
using Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.Dataset;
using Maps.Plugins.Services.AnalyticsService;
using Maps.Plugins.Services.Host;
using Maps.Plugins.Services.ServiceLocator;
using NUnit.Framework;
using Rendario.Applications.Common.Services.PerformanceLoggingService;

namespace Maps.Analytics.Plugin.PublicServices.AnalyticsProvider
{
    /// <summary>
    /// The Velox provider over the plug-in's VeloxService connected (as the settings tab's Connect
    /// does) to the stand-in VeloxManager.
    /// </summary>
    public class VeloxAnalyticsProviderTests
    {
        /// <summary>
        /// These fields are static and are read by the location-provider lambdas each time they are
        /// called. The lambdas are installed before the fields are assigned in SetUp, so they still
        /// return the container and locator built later in the same SetUp.
        /// </summary>
        private static ServiceContainer host;
        private static ServiceLocator local;

        private string root;
        private ConfigurationProvider configurationProvider;
        private JobDirector jobDirector;
        private VeloxService veloxService;
        private VeloxAnalyticsProvider provider;
        private TileLayer layer;

        [SetUp]
        public void SetUp()
        {
            // Set before host and local are assigned. This works because nothing resolves a
            // service until the container and locator below are filled.
            MapsServices.SetLocationProvider(() => host);
            AnalyticsServices.SetLocationProvider(() => local);
            // The Guid in "N" format (32 hex digits, no hyphens) gives every test its own project
            // root, so runs never share files.
            root = Path.Combine(Path.GetTempPath(), "VeloxProviderTests_" + Guid.NewGuid().ToString("N"));
            configurationProvider = new ConfigurationProvider(root);
            var layers = new LayersManagerService();
            var analytics = new HostAnalyticsService();
            // A director with no engines. It is registered below both as the acquisition and the
            // processing director, so the first test can inspect QueuedJobs after post-processing.
            jobDirector = new JobDirector(new List<IJobEngine>());
            host = new ServiceContainer();
            // The host receives instances through AddService, while the locator below registers
            // factories per interface.
            foreach (var service in new object[] { new PerformanceLoggingService(), configurationProvider, layers, analytics, jobDirector })
            {
                host.AddService(service);
            }

            local = new ServiceLocator();
            local.RegisterService<ILicenseService>(() => new LicenseService());
            local.RegisterService<IConfigurationProvider>(() => configurationProvider);
            local.RegisterService<ILayersManagerService>(() => layers);
            local.RegisterService<IAnalyticsService>(() => analytics);
            local.RegisterService<IAcquisitionJobDirector>(() => jobDirector);
            local.RegisterService<IProcessingJobDirector>(() => jobDirector);
            local.RegisterService<ITemplateService>(() => new TemplateService());
            local.RegisterService<IConfigurationService>(() => new ConfigurationService());
            local.RegisterService<IVeloxService>(() => new VeloxService());
            local.RegisterService<IAnalyticsDatasetStorageService>(() => new AnalyticsDatasetStorageService());
            local.RegisterService<IAnalyticsLayerDataService>(() => new AnalyticsLayerDataService(host, new NanominLayerDataHelper(configurationProvider)));

            // The concrete type is needed because Connect and Close are called on it here, in
            // TearDown and in ClosingVelox.
            veloxService = (VeloxService)local.GetService<IVeloxService>();
            // Connected before the provider is built and installed. The first test expects
            // Connected health without connecting again.
            veloxService.Connect();
            provider = new VeloxAnalyticsProvider();
            analytics.SetAnalyticsProvider(provider);
            layer = layers.AddLayer(new TileLayer("Scan"));
        }

        [TearDown]
        public void TearDown()
        {
            // Closed before the folder is removed. ClosingVelox reconnects after its own Close, so
            // this call also follows a connect there.
            veloxService.Close();
            if (Directory.Exists(root))
            {
                Directory.Delete(root, true);
            }
        }

        [Test]
        public void SetupAndAcquire_GoThroughTheVeloxManagerAndStoreTheResultFiles()
        {
            provider.GetHealthStatus().Should().Be(AnalyticsHealthStatus.Connected);
            // Asking by layer and then by the layer's Guid must return the same instance, and the
            // provider's FDI dataset id for the layer is that dataset's Id.
            var dataset = (VeloxAnalyticsDataset)provider.GetDataset(layer, configurationProvider);
            provider.GetDataset(layer.Guid, configurationProvider).Should().BeSameAs(dataset);
            provider.GetFdiDatasetId(layer).Should().Be(dataset.Id);
            var finished = 0;
            // Counts ProcessingFinished raises. Only "at least once" is asserted, not an exact
            // number.
            dataset.ProcessingFinished += (s, e) => finished++;

            var setup = dataset.Setup();
            // X = 2, Y = 1 come back in the dataset's Metadata as strings, so Metadata["X"] is
            // "2".
            var results = dataset.Acquire(new AcquisitionParameters { X = 2, Y = 1 });

            setup.ResolutionWidth.Should().Be(512);
            setup.IsProviderSetupProperly.Should().BeTrue();
            results.Should().ContainSingle();
            File.Exists(results[0].Path).Should().BeTrue();
            dataset.Metadata["X"].Should().Be("2");
            finished.Should().BeGreaterThan(0);
            File.Exists(Path.Combine(dataset.Workspace, "acquisition-log.csv")).Should().BeTrue();
            dataset.AcquisitionState.Should().Be(AcquisitionState.Finished);

            // Post-processing queues nothing for Velox.
            provider.PerformPostProcessing(layer, new ImageLayer("Scan stitched"), root);
            // The job director was built with no engines and is checked directly: post-processing
            // for this provider adds nothing to QueuedJobs.
            jobDirector.QueuedJobs.Should().BeEmpty();
        }

        [Test]
        public void Acquire_StoresTheResultFilesInTheProjectTheDatasetWasMadeFor()
        {
            // A second project under root, so TearDown's recursive delete removes it too. The log
            // file must land in the workspace of the dataset made for this project.
            var project = new ConfigurationProvider(Path.Combine(root, "Project"));
            var dataset = (VeloxAnalyticsDataset)provider.GetDataset(layer, project);
            dataset.Setup();

            dataset.Acquire(new AcquisitionParameters());

            File.Exists(Path.Combine(dataset.Workspace, "acquisition-log.csv")).Should().BeTrue();
            // A normal acquisition creates no extra-files directory.
            Directory.Exists(dataset.GetExtraFilesDirectory()).Should().BeFalse();
        }

        [Test]
        public void Acquire_OnADatasetThatIsNotSetUp_FailsAfterFiveAttempts()
        {
            // Setup is not called, so CanAcquire is false. Acquire with (5, 6) throws a plain
            // Exception whose message names the position and the attempt count of 5.
            var dataset = (VeloxAnalyticsDataset)provider.GetDataset(layer, configurationProvider);

            dataset.CanAcquire.Should().BeFalse();
            dataset.CanAcquireHint.Should().Be("The dataset is not set up.");
            var thrown = Assert.Throws<Exception>(() => dataset.Acquire(new AcquisitionParameters { X = 5, Y = 6 }));
            thrown.Message.Should().Contain("(5, 6) after 5 attempts");
        }

        [Test]
        public void TemplatesAndBatchAcquisition_AreRefused()
        {
            var dataset = (VeloxAnalyticsDataset)provider.GetDataset(layer, configurationProvider);

            // A null template is enough, because the call is refused before the template would be
            // used.
            Assert.Throws<NotSupportedException>(() => dataset.ApplyTemplate(null));
            Assert.Throws<NotSupportedException>(() => dataset.StartBatchAcquisition());
            Assert.Throws<NotSupportedException>(() => dataset.StopBatchAcquisition());
            provider.IsTemplatesAvailable.Should().BeFalse();
        }

        [Test]
        public void ClosingVelox_MakesTheProviderUnavailable()
        {
            var providerChanges = 0;
            // Counts ProviderChanged. Close and the following Connect each raise it once, giving
            // the expected 2.
            provider.ProviderChanged += (s, e) => providerChanges++;

            veloxService.Close();

            provider.IsAvailable.Should().BeFalse();
            provider.GetHealthStatus().Should().Be(AnalyticsHealthStatus.Disabled);
            veloxService.Connect();
            providerChanges.Should().Be(2, "closing and reconnecting each change the provider");
            provider.IsAvailable.Should().BeTrue();
        }
    }
}
