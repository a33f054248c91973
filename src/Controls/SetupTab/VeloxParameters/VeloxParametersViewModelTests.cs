using System;
using System.IO;
using System.Linq;
using FluentAssertions;
using Maps.Analytics.Plugin.Common;
using Maps.Analytics.Plugin.Common.DataContractSerializer;
using Maps.Analytics.Plugin.PublicServices.AnalyticsProvider;
using Maps.Analytics.Plugin.Services;
using Maps.Analytics.Plugin.Services.BseCalibrationService;
using Maps.Analytics.Plugin.Services.FdiService;
using Maps.Analytics.Plugin.Services.MiningTagSuggestionService;
using Maps.Analytics.Plugin.Services.MreDatabaseService;
using Maps.Analytics.Plugin.Services.NanominAppService;
using Maps.Analytics.Plugin.Services.NanominWcfService;
using Maps.Analytics.Plugin.Services.RecipeService;
using Maps.Analytics.Plugin.Services.SegmentationSettingsFileHandlerService;
using Maps.Analytics.Plugin.Services.VeloxService;
using Maps.Common.Services;
using Maps.Common.Services.ServiceContainer;
using Maps.Plugins.Interfaces;
using Maps.Plugins.Interfaces.Services;
using Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.Dataset;
using Maps.Plugins.Interfaces.Services.ServiceLocator;
using Maps.Plugins.Services.AnalyticsService;
using Maps.Plugins.Services.ServiceLocator;
using NUnit.Framework;
using Rhino.Mocks;
using SystemWrapper.IO;

namespace Maps.Analytics.Plugin.Controls.SetupTab.VeloxParameters
{
    [TestFixture]
    public class VeloxParametersViewModelTests
    {
        private static IServiceContainer container;
        private static IPluginsServiceLocator locator;
        private SetupTabHost host;
        private VeloxParametersViewModel viewModel;

        public VeloxParametersViewModelTests()
        {
            MapsServices.SetLocationProvider(() => container);
            AnalyticsServices.SetLocationProvider(() => locator);
        }

        /// <summary>
        /// The Velox provider (real VeloxService connected to the stand-in VeloxManager) and one
        /// selected tile layer, with the panel built as the setup tab builds it.
        /// </summary>
        [SetUp]
        public void SetUp()
        {
            container = new ServiceContainer();
            locator = new ServiceLocator();
            host = new SetupTabHost(container);
            host.UseVelox();
            host.AddTileLayer("Tile set 1", select: true);
            viewModel = new VeloxParametersViewModel(AnalyticsServices.Get<IMicroscopeManager>(), host.Selection);
        }

        [TearDown]
        public void TearDown()
        {
            host.Dispose();
        }

        /// <summary>
        /// "From Velox" sets the dataset up through VeloxManager and shows its resolution and
        /// tile time. The stand-in reports 512x442, which the TEM does not offer, so the panel must
        /// show the blocking "not supported" error and reset the dataset.
        /// </summary>
        [Test]
        public void FromVeloxCommand_SetsUpDatasetAndRejectsAResolutionTheMicroscopeDoesNotOffer()
        {
            viewModel.FromVeloxCommand.Execute(null);

            viewModel.TileTime.Should().NotBeNull();
            viewModel.HasDwellTimeError.Should().BeFalse();
            viewModel.ResolutionError.IsNotBlocking.Should().BeFalse();
            viewModel.ErrorMessage.Should().Contain("Choose a square image size");
            viewModel.SetupResult.ResolutionWidth.Should().BeNull();
            host.Selection.CurrentLayer.GetAnalyticsDataset().CanAcquire.Should().BeFalse();
        }

        /// <summary>
        /// A square resolution the microscope offers is taken over without the warning meant for
        /// a resolution read from Velox's ini file, and the setup result carries it on to the
        /// tile set.
        /// </summary>
        [Test]
        public void FromVeloxCommand_SquareResolution_IsTakenWithoutAWarning()
        {
            host.VeloxDevice(host.Selection.CurrentLayer).ResolutionHeight = 512;

            viewModel.FromVeloxCommand.Execute(null);

            viewModel.ResolutionError.Should().BeNull();
            viewModel.SetupResult.ResolutionWidth.Should().Be(512);
            viewModel.SetupResult.ResolutionHeight.Should().Be(512);
            viewModel.SetupResult.IsProviderSetupProperly.Should().BeTrue();
        }
    }

    /// <summary>
    /// The stand-in host (services, layers, TEM microscope) joined with the plug-in by
    /// AnalyticsPlugin.Initialize. The stand-in host refuses every licence, so the gated parts the
    /// setup tab needs are then made as Initialize makes them when licensed: the provider
    /// (UseFdi/UseVelox) and the mineralogy services (AddMineralogyServices).
    /// </summary>
    internal sealed class SetupTabHost : IDisposable
    {
        public SetupTabHost(IServiceContainer container)
        {
            Container = container;
            Root = Path.Combine(Path.GetTempPath(), "SetupTabTests_" + Guid.NewGuid());
            Directory.CreateDirectory(Root);
            Microscope = new Maps.Stubs.Devices.StandInMicroscope(Properties.PluginIds.TemPlugin, Root);
            var population = new Maps.Plugins.Services.Host.PopulationService();
            foreach (var service in new object[]
                     {
                         new Maps.Common.Services.Logging.LoggingService(), new Rendario.Applications.Common.Services.PerformanceLoggingService.PerformanceLoggingService(),
                         new Maps.Licensing.LicenseService(), new Maps.Plugins.Services.Host.ConfigurationProvider(Root), Application, Selection, Layers,
                         new Maps.Plugins.Services.Host.HolderService(), Dialogs, new Maps.Plugins.Services.Host.DispatcherService(),
                         new Maps.Plugins.Services.Host.ViewLookupService(), new Maps.Plugins.Services.Host.StitchingService(), Workflows,
                         new Maps.Plugins.Services.Host.HistogramService(), population, Analytics, Jobs, Microscope
                     })
            {
                container.AddService(service);
            }

            // The TEM plug-in's layers can be analysed (AnalyticsAvailableForLayer).
            Analytics.AddAnalyticsConsumer(Properties.PluginIds.TemPlugin, MockRepository.GenerateStub<Maps.Plugins.Interfaces.Services.AnalyticsService.IAnalyticsConsumer>());
            Plugin = new AnalyticsPlugin();
            try
            {
                Plugin.Initialize(container);
            }
            catch (Exception e) when (e.ToString().Contains("PresentationFramework"))
            {
                // Under Mono the views made in RegisterControls do not load; the services are in.
            }
        }

        public IServiceContainer Container { get; }

        public string Root { get; }

        public AnalyticsPlugin Plugin { get; }

        public Maps.Stubs.Devices.StandInMicroscope Microscope { get; }

        public Maps.Plugins.Services.Host.SelectionService Selection { get; } = new Maps.Plugins.Services.Host.SelectionService();

        public Maps.Plugins.Services.Host.LayersManagerService Layers { get; } = new Maps.Plugins.Services.Host.LayersManagerService();

        public Maps.Plugins.Services.Host.DialogService Dialogs { get; } = new Maps.Plugins.Services.Host.DialogService();

        public Maps.Plugins.Services.Host.WorkflowService Workflows { get; } = new Maps.Plugins.Services.Host.WorkflowService();

        public Maps.Plugins.Services.Host.ApplicationService Application { get; } = new Maps.Plugins.Services.Host.ApplicationService();

        public Maps.Plugins.Services.Host.JobDirector Jobs { get; } = new Maps.Plugins.Services.Host.JobDirector(new System.Collections.Generic.List<Maps.Plugins.Interfaces.IJobEngine>());

        public HostAnalyticsService Analytics { get; } = new HostAnalyticsService();

        /// <summary>
        /// The FDI provider with the given device (Bruker or Velox) selected (as RegisterServices
        /// and the settings tab's Apply select it).
        /// </summary>
        public IFdiService UseFdi(FdiType fdiType)
        {
            AnalyticsServices.Register<IFdiAnalyticsProvider>(() => new FdiAnalyticsProvider());
            var fdiService = AnalyticsServices.Get<IFdiService>();
            fdiService.SelectFdi(fdiType);
            Analytics.SetAnalyticsProvider(AnalyticsServices.Get<IFdiAnalyticsProvider>());
            return fdiService;
        }

        /// <summary>The Velox provider, connected (as RegisterServices selects it with IsVeloxSelected).</summary>
        public void UseVelox()
        {
            AnalyticsServices.Register<IVeloxAnalyticsProvider>(() => new VeloxAnalyticsProvider());
            AnalyticsServices.Get<IVeloxService>().Connect();
            Analytics.SetAnalyticsProvider(AnalyticsServices.Get<IVeloxAnalyticsProvider>());
        }

        /// <summary>
        /// The mineralogy services the setup tab resolves, made as SetupMineralogySpecificServices
        /// makes them. Not the segmentation wizard: its steps hold WPF images (no
        /// PresentationCore under Mono).
        /// </summary>
        public void AddMineralogyServices()
        {
            var dir = Plugin.MineralogySystemDataDir;
            var configProvider = MapsServices.GetService<IConfigurationProvider>();
            AnalyticsServices.Register<IDataContractSerializerWrapperFactory>(() => new DataContractSerializerWrapperFactory());
            AnalyticsServices.Register<ISegmentationSettingsFileHandlerService>(() => new SegmentationSettingsFileHandlerService(
                new ImageProcessing.SampleSegmentation.SampleSegmentationSettingsFileHandler(), configProvider, Dialogs, dir));
            AnalyticsServices.Register<Fei.Applications.NanoMineral.Database.INearbyMineralFinderService>(() => new NanoMineralModel.MineralDatabase.NearbyMineralFinderServiceAsNullOnly());
            var nanominApp = new NanominAppService(new NanominWcfService(), new NetworkToUncPathConverter(), AnalyticsServices.Get<IDispatcherService>());
            var mreSync = new MreDatabaseSyncService(nanominApp);
            var mre = new MreDatabaseService(new MreDatabaseAccessorFactory(AnalyticsServices.Get<Fei.Applications.NanoMineral.Database.INearbyMineralFinderService>()), mreSync);
            AnalyticsServices.Register<INanominAppService>(() => nanominApp);
            AnalyticsServices.Register<IRecipeService>(() => new RecipeService(mre, nanominApp));
            var fileHandler = new BseCalibrationFileHandler(new PathWrap(), new FileWrap(), new DirectoryWrap(), new BseCalibrationFileSettings(configProvider, new PathWrap()),
                new DataContractSerializerWrapperFactory(), Microscope, Analytics, new BseStandardLocationsFactory());
            AnalyticsServices.Register<IBseCalibrationService>(() => new BseCalibrationService(Microscope, new FileWrap(), fileHandler, Analytics, nanominApp, new BseCalibrationFactory()));
            AnalyticsServices.Register<IMiningTagSuggestionsFileHandler>(() => new MiningTagSuggestionsFileHandler(dir));
            AnalyticsServices.Register<IMiningTagSuggestionService>(() => new MiningTagSuggestionService());
        }

        /// <summary>The stand-in device dataset behind a layer's Velox dataset.</summary>
        public Maps.Stubs.Devices.StandInDataset VeloxDevice(ILayer layer)
        {
            var id = layer.GetAnalyticsDataset().Id;
            return (Maps.Stubs.Devices.StandInDataset)AnalyticsServices.Get<IVeloxService>().GetDataset(id);
        }

        public Maps.Plugins.Services.Host.TileLayer AddTileLayer(string name, bool select = false)
        {
            var layer = Layers.AddLayer(new Maps.Plugins.Services.Host.TileLayer(name, Properties.PluginIds.TemPlugin));
            if (select)
            {
                Selection.SelectLayer(layer);
            }

            return layer;
        }

        public void Dispose()
        {
            AnalyticsServices.Get<IFdiService>()?.CloseFdi();
            AnalyticsServices.Get<IVeloxService>()?.Close();
            try
            {
                Directory.Delete(Root, true);
            }
            catch (IOException)
            {
            }
        }
    }

    /// <summary>
    /// The setup tab's parameter view-model tests: a Bruker tile set selected, with the mineralogy
    /// services the setup tab resolves.
    /// </summary>
    public abstract class BrukerTileSetFixture
    {
        private static IServiceContainer container;
        private static IPluginsServiceLocator locator;
        private SetupTabHost host;
        protected IAnalyticsDataset dataset;

        protected BrukerTileSetFixture()
        {
            MapsServices.SetLocationProvider(() => container);
            AnalyticsServices.SetLocationProvider(() => locator);
        }

        [SetUp]
        public void SetUp()
        {
            container = new ServiceContainer();
            locator = new ServiceLocator();
            host = new SetupTabHost(container);
            host.AddMineralogyServices();
            host.UseFdi(FdiType.Bruker);
            dataset = host.AddTileLayer("Tile set 1", select: true).GetAnalyticsDataset();
        }

        [TearDown]
        public void TearDown()
        {
            host.Dispose();
        }
    }
}
