/*
 * Exercises FdiAnalyticsProvider and the FdiAnalyticsDataset objects it returns, with host and
 * plug-in services built for each test over a temporary root and the FDI service set to the Bruker
 * device. Tests read and change device-side state through the StandInFdi dataset matching each
 * dataset's Id and Workspace; the BSE calibration service is the only stub. They cover health and
 * provider-change events, one dataset per layer, templates, setup and reset, acquisition and its
 * failures, the calibration check, saving and copying layer data, post-processing and TIFF tags.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Fdi.Interface.HealthCheck;
using FluentAssertions;
using Maps.Analytics.Plugin.Common;
using Maps.Analytics.Plugin.PublicServices.AnalyticsProvider.Dataset;
using Maps.Analytics.Plugin.Services;
using Maps.Analytics.Plugin.Services.AnalyticsDatasetStorageService;
using Maps.Analytics.Plugin.Services.AnalyticsLayerDataService;
using Maps.Analytics.Plugin.Services.BseCalibrationService;
using Maps.Analytics.Plugin.Services.ConfigurationService;
using Maps.Analytics.Plugin.Services.FdiLoggerService;
using Maps.Analytics.Plugin.Services.FdiService;
using Maps.Analytics.Plugin.Services.NanominAppService;
using Maps.Analytics.Plugin.Services.TemplateService;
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
using Maps.Plugins.Services.Services.AutomationStateService;
using Maps.Stubs.Devices;
using NUnit.Framework;
using Rendario.Applications.Common.Services.PerformanceLoggingService;
using Rhino.Mocks;

namespace Maps.Analytics.Plugin.PublicServices.AnalyticsProvider
{
    /// <summary>
    /// The FDI provider as the host calls it, over the plug-in's services registered as
    /// RegisterServices registers them and the stand-in EDS device (FdiProviderFactory, Bruker).
    /// </summary>
    public class FdiAnalyticsProviderTests
    {
        /// <summary>
        /// The location-provider lambdas in SetUp read these fields on each call, so SetUp can
        /// assign them after installing those lambdas.
        /// </summary>
        private static ServiceContainer host;
        private static ServiceLocator local;

        private string root;
        private ConfigurationProvider configurationProvider;
        private LayersManagerService layers;
        private HostAnalyticsService analytics;
        private JobDirector jobDirector;
        private ConfigurationService configurationService;
        private FdiService fdiService;
        private IBseCalibrationService bseCalibration;
        private FdiAnalyticsProvider provider;
        private TileLayer layer;

        [SetUp]
        public void SetUp()
        {
            MapsServices.SetLocationProvider(() => host);
            AnalyticsServices.SetLocationProvider(() => local);
            root = Path.Combine(Path.GetTempPath(), "FdiProviderTests_" + Guid.NewGuid().ToString("N"));
            configurationProvider = new ConfigurationProvider(root);
            layers = new LayersManagerService();
            analytics = new HostAnalyticsService();
            jobDirector = new JobDirector(new List<IJobEngine>());
            var application = new ApplicationService();
            host = new ServiceContainer();
            // Logging, performance logging, configuration, layers, analytics, job director and
            // application services go into the host container. Most of the same objects are also
            // registered below under the plug-in's interfaces.
            foreach (var service in new object[] { new Maps.Common.Services.Logging.LoggingService(), new PerformanceLoggingService(), configurationProvider, layers, analytics, jobDirector, application })
            {
                host.AddService(service);
            }

            // A stub, so that a test can raise CalibrationCreated on it.
            bseCalibration = MockRepository.GenerateStub<IBseCalibrationService>();
            local = new ServiceLocator();
            local.RegisterService<ILicenseService>(() => new LicenseService());
            local.RegisterService<IConfigurationProvider>(() => configurationProvider);
            local.RegisterService<ILayersManagerService>(() => layers);
            local.RegisterService<IAnalyticsService>(() => analytics);
            // One JobDirector serves as both the acquisition and the processing director, so jobs
            // queued by post-processing would appear in its QueuedJobs.
            local.RegisterService<IAcquisitionJobDirector>(() => jobDirector);
            local.RegisterService<IProcessingJobDirector>(() => jobDirector);
            local.RegisterService<IAutomationStateService>(() => application);
            local.RegisterService<IFdiLoggerService>(() => new FdiLoggerService());
            local.RegisterService<ITemplateService>(() => new TemplateService());
            local.RegisterService<IFdiProviderFactory>(() => new FdiProviderFactory());
            local.RegisterService<IFdiService>(() => new FdiService());
            local.RegisterService<IConfigurationService>(() => new ConfigurationService());
            local.RegisterService<IAnalyticsDatasetStorageService>(() => new AnalyticsDatasetStorageService());
            local.RegisterService<IAnalyticsLayerDataService>(() => new AnalyticsLayerDataService(host, new NanominLayerDataHelper(configurationProvider)));
            local.RegisterService<IBseCalibrationService>(() => bseCalibration);

            // Casts back to the concrete classes to reach Configuration and SelectFdi.
            configurationService = (ConfigurationService)local.GetService<IConfigurationService>();
            fdiService = (FdiService)local.GetService<IFdiService>();
            // The EDS device is offered with the mineralogy licence only; it is selected directly here.
            fdiService.SelectFdi(FdiType.Bruker);
            // Created after the Bruker device is selected, and set as the analytics service's
            // provider.
            provider = new FdiAnalyticsProvider();
            analytics.SetAnalyticsProvider(provider);
            // A fresh layer named Scan, which most tests get their dataset for.
            layer = layers.AddLayer(new TileLayer("Scan"));
        }

        [TearDown]
        public void TearDown()
        {
            // Closes the selected device before the temporary root is deleted.
            fdiService.CloseFdi();
            if (Directory.Exists(root))
            {
                Directory.Delete(root, true);
            }
        }

        /// <summary>
        /// Casts to the concrete dataset to reach its Id, Workspace and settings properties.
        /// </summary>
        private FdiAnalyticsDataset Get(ILayer tileLayer) => (FdiAnalyticsDataset)provider.GetDataset(tileLayer, configurationProvider);

        /// <summary>
        /// Finds the device's own dataset for a provider dataset by its Id and Workspace, giving
        /// tests direct access to device parameters and batch state.
        /// </summary>
        private StandInDataset Device(FdiAnalyticsDataset dataset) =>
            (StandInDataset)((StandInFdi)fdiService.Fdi).GetDataset(dataset.Id, dataset.Workspace);

        [Test]
        public void HealthAndStatus_FollowTheSelectedDevice()
        {
            var statusChanges = 0;
            var providerChanges = 0;
            var ratioChanges = 0;
            provider.StatusChanged += (s, e) => statusChanges++;
            provider.ProviderChanged += (s, e) => providerChanges++;
            provider.SelectedAspectRatioChanged += (s, e) => ratioChanges++;

            // With Bruker selected, the provider is available, supports integrated acquisition and
            // reports Connected.
            provider.IsAvailable.Should().BeTrue();
            provider.IntegratedAcquistionSupported.Should().BeTrue();
            provider.ProviderService.Should().BeSameAs(fdiService);
            provider.GetHealthStatus().Should().Be(AnalyticsHealthStatus.Connected);
            ((StandInFdi)fdiService.Fdi).Health.Report(HealthStatus.Active, "Acquiring");
            // An Active device health maps to Connecting and raises StatusChanged once.
            provider.GetHealthStatus().Should().Be(AnalyticsHealthStatus.Connecting);
            statusChanges.Should().Be(1);

            // Selecting None raises ProviderChanged and switches the provider off: not available,
            // no integrated acquisition, and health Disabled.
            fdiService.SelectFdi(FdiType.None);
            providerChanges.Should().Be(1);
            provider.IsAvailable.Should().BeFalse();
            provider.IntegratedAcquistionSupported.Should().BeFalse();
            provider.GetHealthStatus().Should().Be(AnalyticsHealthStatus.Disabled);

            // A device selected after the provider was made still reports its health changes.
            fdiService.SelectFdi(FdiType.Bruker);
            // The counter is reset so that only the report from the newly selected device is
            // counted.
            statusChanges = 0;
            ((StandInFdi)fdiService.Fdi).Health.Report(HealthStatus.Error, "Lost");
            statusChanges.Should().Be(1);
            // Error health maps to Disconnected.
            provider.GetHealthStatus().Should().Be(AnalyticsHealthStatus.Disconnected);

            // With no ratio configured, the provider reports 8:7 and writes it back into the
            // configuration, raising SelectedAspectRatioChanged.
            configurationService.Configuration.AspectRatio = null;
            provider.SelectedAspectRatio.Should().Be("8:7");
            configurationService.Configuration.AspectRatio.Should().Be("8:7");
            ratioChanges.Should().BeGreaterThan(0);
        }

        [Test]
        public void GetDataset_CreatesOneDatasetPerLayerInThePluginProjectFolder()
        {
            var dataset = Get(layer);

            // Looking up by the layer's Guid returns the same instance rather than a second
            // dataset.
            provider.GetDataset(layer.Guid, configurationProvider).Should().BeSameAs(dataset);
            provider.GetFdiDatasetId(layer).Should().Be(dataset.Id);
            // The dataset id is also recorded in the layer data.
            provider.GetLayerData(layer).FdiDatasetId.Should().Be(dataset.Id);
            // The workspace is the plug-in project folder plus the first eight characters of the
            // layer Guid; a Guid starting 3f2a9c1e- gives a folder named 3f2a9c1e.
            dataset.Workspace.Should().Be(Path.Combine(configurationProvider.GetPluginProjectFolder(Properties.PluginIds.AnalyticsPlugin), layer.Guid.ToString().Substring(0, 8)));
            // The device dataset records the layer Guid as its external id.
            Device(dataset).Parameters.ExternalDatasetId.Value.Should().Be(layer.Guid);

            // Another provider (a restart) reopens the device's dataset the layer data names.
            new FdiAnalyticsProvider().GetDataset(layer, configurationProvider).Id.Should().Be(dataset.Id);

            // A layer without data gets its id from GetFdiDatasetId too, and GetDataset then returns that dataset.
            var other = layers.AddLayer(new TileLayer("Other"));
            var otherId = provider.GetFdiDatasetId(other);
            provider.GetDataset(other, configurationProvider).Id.Should().Be(otherId);
            // Each layer gets its own dataset id.
            otherId.Should().NotBe(dataset.Id);
        }

        [Test]
        public void Templates_CreateSaveAndApplyTheDeviceParameters()
        {
            var source = Get(layer);
            source.IsAcquisitionEnabled = true;
            source.SegmentationSettingsName = "Ore";
            // Dwell time is set on the device dataset, so the template has to carry device
            // parameters and not only the provider dataset's own properties.
            Device(source).Parameters.DwellTime.Value = 2e-5;
            var templateId = Guid.NewGuid();

            provider.CreateTemplate(templateId, source);
            provider.HasTemplate(templateId).Should().BeTrue();
            // After SaveTemplate, the configuration holds exactly one template.
            provider.SaveTemplate(templateId, source);
            configurationService.Configuration.Templates.Should().ContainSingle();

            // The target is a new dataset for a new layer, made before the template is applied.
            var target = Get(layers.AddLayer(new TileLayer("Next")));
            var enabledChanges = 0;
            target.IsAcquisitionEnabledChanged += (s, e) => enabledChanges++;
            target.ApplyTemplate(provider.GetTemplate(templateId));

            target.IsAcquisitionEnabled.Should().BeTrue();
            target.SegmentationSettingsName.Should().Be("Ore");
            // Applying the template keeps the target's own id, while its settings and device dwell
            // time follow the source.
            target.Id.Should().NotBe(source.Id);
            Device(target).Parameters.DwellTime.Value.Should().Be(2e-5);
            // IsAcquisitionEnabledChanged fires at least once while the template is applied.
            enabledChanges.Should().BeGreaterThan(0);

            // Parameters and events follow the template's device dataset.
            target.DatasetParameters.DwellTime.Value.Should().Be(2e-5);
            var finished = 0;
            target.ProcessingFinished += (s, e) => finished++;
            // Setup followed by Acquire on the templated dataset raises ProcessingFinished at
            // least once.
            target.Setup();
            target.Acquire(new AcquisitionParameters { X = 0, Y = 0 });
            finished.Should().BeGreaterThan(0);
            // An unknown id has no template.
            provider.HasTemplate(Guid.NewGuid()).Should().BeFalse();
        }

        [Test]
        public void SetupAndReset_FollowTheDeviceDatasetState()
        {
            var dataset = Get(layer);
            // Before Setup, the dataset can be set up and shows a non-empty hint.
            dataset.CanSetup.Should().BeTrue();
            dataset.SetupHint.Should().NotBeEmpty();

            var result = dataset.Setup();

            // Setup reports the device's 512 by 442 resolution as properly set up and clears the
            // hint.
            result.ResolutionWidth.Should().Be(512);
            result.ResolutionHeight.Should().Be(442);
            result.IsProviderSetupProperly.Should().BeTrue();
            dataset.SetupHint.Should().BeEmpty();

            // Reset brings the hint back.
            dataset.Reset();
            dataset.SetupHint.Should().NotBeEmpty();

            // An invalid parameter leaves the device partly set up.
            Device(dataset).Parameters.DwellTime.Value = 5;
            dataset.Setup().IsProviderSetupProperly.Should().BeFalse();
        }

        [Test]
        public void Acquire_ReturnsTheTileImagesAndStoresTheResultFilesInTheWorkspace()
        {
            var dataset = Get(layer);
            dataset.Setup();
            var finished = 0;
            dataset.ProcessingFinished += (s, e) => finished++;
            var metadataChanges = 0;
            dataset.MetadataChanged += (s, e) => metadataChanges++;

            // Acquires the tile at X 1, Y 2.
            var results = dataset.Acquire(new AcquisitionParameters { X = 1, Y = 2 });

            // One image file is returned for this tile, and it exists on disk.
            results.Should().ContainSingle();
            File.Exists(results[0].Path).Should().BeTrue();
            // Metadata records the tile position as strings, and MetadataChanged fires once for
            // this tile.
            dataset.Metadata["X"].Should().Be("1");
            metadataChanges.Should().Be(1);
            finished.Should().BeGreaterThan(0);
            // The acquisition log is written into the dataset's workspace, and the dataset is Idle
            // again afterwards.
            File.Exists(Path.Combine(dataset.Workspace, "acquisition-log.csv")).Should().BeTrue();
            dataset.AcquisitionState.Should().Be(AcquisitionState.Idle);
            // There is exactly one channel group, named BSE.
            dataset.ChannelGroups.Select(g => g.DisplayName).Should().Equal("BSE");

            // Batch start and stop are passed through to the device dataset.
            dataset.StartBatchAcquisition();
            Device(dataset).IsBatchAcquiring.Should().BeTrue();
            dataset.StopBatchAcquisition();
            Device(dataset).IsBatchAcquiring.Should().BeFalse();
        }

        [Test]
        public void Acquire_OnADatasetThatIsNotSetUp_FailsAfterFiveAttemptsWithTheDeviceRecommendation()
        {
            var dataset = Get(layer);

            // Without Setup every attempt fails. The message names the tile position and the
            // attempt count, and adds the device's advice.
            var thrown = Assert.Throws<Exception>(() => dataset.Acquire(new AcquisitionParameters { X = 3, Y = 4 }));

            thrown.Message.Should().Contain("(3, 4) after 5 attempts").And.Contain("Set up the dataset in the analytics tab.");
            // A device FdiAcquisitionException is kept as the inner exception.
            thrown.InnerException.Should().BeOfType<Fdi.Interface.Exceptions.FdiAcquisitionException>();
        }

        [Test]
        public void CanAcquire_ChecksTheDeviceThenTheBseCalibration()
        {
            var dataset = Get(layer);
            // A dataset that is not set up cannot acquire, and its hint says so.
            dataset.CanAcquire.Should().BeFalse();
            dataset.CanAcquireHint.Should().Be("The dataset is not set up.");

            dataset.Setup();
            // After Setup the device check passes and the hint is empty.
            dataset.CanAcquire.Should().BeTrue();
            dataset.CanAcquireHint.Should().BeEmpty();

            // Registering a consumer for the layer's plug-in and switching BSE calibration support
            // on brings in the calibration check. The stub service has no calibration set up, so
            // CanAcquire turns false again.
            var consumer = MockRepository.GenerateStub<IAnalyticsConsumer>();
            analytics.AddAnalyticsConsumer(layer.PluginGuid, consumer);
            configurationService.Configuration.BseCalibrationSupported = true;
            dataset.CanAcquire.Should().BeFalse();
            dataset.CanAcquireHint.Should().StartWith("Missing BSE calibration");
        }

        [Test]
        public void CanAcquire_ChangesWhenACalibrationIsCreatedWithoutTheMineralogyLicence()
        {
            // Calibration support is switched on before the dataset is made.
            configurationService.Configuration.BseCalibrationSupported = true;
            var dataset = Get(layer);
            var changes = 0;
            dataset.CanAcquireChanged += (s, e) => changes++;

            // Raising CalibrationCreated on the stub makes the dataset raise CanAcquireChanged
            // once.
            bseCalibration.Raise(b => b.CalibrationCreated += null, bseCalibration, EventArgs.Empty);

            changes.Should().Be(1);
        }

        [Test]
        public void Acquire_StoresTheResultFilesInTheProjectTheDatasetWasMadeForOnly()
        {
            // A second project under root, separate from configurationProvider.
            var project = new ConfigurationProvider(Path.Combine(root, "Project"));
            var dataset = (FdiAnalyticsDataset)provider.GetDataset(layer, project);
            dataset.Setup();

            dataset.Acquire(new AcquisitionParameters());

            File.Exists(Path.Combine(dataset.Workspace, "acquisition-log.csv")).Should().BeTrue();
            // The extra files directory is not created by this acquisition.
            Directory.Exists(dataset.GetExtraFilesDirectory()).Should().BeFalse();
        }

        [Test]
        public void SaveAndCopy_StoreTheLayerDataAndTakeOverAnotherDataset()
        {
            var source = Get(layer);
            source.IsAcquisitionEnabled = true;
            source.SegmentationSettingsName = "Ore";
            var sourceData = provider.GetLayerData(layer);
            sourceData.MineralogyProjectName = "Gold";
            sourceData.SampleName = "S1";
            Device(source).Parameters.GrainSize.Value = 5e-6;
            var project = new ConfigurationProvider(Path.Combine(root, "Other"));

            // Save stores the very same layer data object in the other project.
            source.Save(project);
            project.GetLayerData<object>(Properties.PluginIds.AnalyticsPlugin, layer).Should().BeSameAs(sourceData);

            var copyLayer = layers.AddLayer(new TileLayer("Copy"));
            var copy = Get(copyLayer);
            // Copy takes over the source's settings, its layer data names and its device grain
            // size.
            copy.Copy(source);

            copy.IsAcquisitionEnabled.Should().BeTrue();
            copy.SegmentationSettingsName.Should().Be("Ore");
            copy.MineralogyProjectName.Should().Be("Gold");
            copy.SampleName.Should().Be("S1");
            Device(copy).Parameters.GrainSize.Value.Should().Be(5e-6);
            Device(copy).Parameters.ExternalDatasetId.Value.Should().Be(copyLayer.Guid, "the copy keeps pointing at its own layer");
        }

        [Test]
        public void PerformPostProcessing_WithoutTheMineralogyLicence_QueuesNoExport()
        {
            // Creates the layer's dataset first, so that post-processing has one to work with.
            Get(layer);

            provider.PerformPostProcessing(layer, new ImageLayer("Scan stitched"), Path.Combine(root, "Stitched"));

            // No job reaches the shared job director.
            jobDirector.QueuedJobs.Should().BeEmpty();
        }

        [Test]
        public void TiffTags_AreNotFoundInAnImageWithoutDeviceTags()
        {
            // Acquires a real image file from the device to check its tags.
            var dataset = Get(layer);
            dataset.Setup();
            var image = dataset.Acquire(new AcquisitionParameters())[0].Path;
            var target = Path.Combine(root, "target.tif");
            File.Copy(image, target);

            provider.AreTiffTagsAvailable(image).Should().BeFalse();
            // Both the tag check and the tag copy return false for this image.
            provider.CopyImageTiffTags(image, target).Should().BeFalse();
        }
    }
}
