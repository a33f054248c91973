/*
 * Sets up the analytics plugin inside the host application. Initialize keeps the host service
 * locator, works out the mineralogy data folder and copies it over from an older app-data folder
 * if needed, then registers file-system wrappers, services and UI controls, and last starts
 * service initialization on the thread pool. Services go into the AnalyticsServices registry as
 * factory lambdas: many forward to host services, others build plugin services, some of them built
 * once up front and shared. License checks decide what gets added: either license adds the status
 * bar, the settings tab and the analytics provider, and the mineralogy license adds the mineralogy
 * services, the segmentation wizard, the export job engine and extra menus. Workflows collected
 * during setup are returned by GetWorkflows, and Close shuts down the FDI and Velox services.
 */
using Fei.Applications.NanoMineral.Database;
using Maps.Analytics.Plugin.Common;
using Maps.Analytics.Plugin.Common.CsvParser;
using Maps.Analytics.Plugin.Common.DataContractSerializer;
using Maps.Analytics.Plugin.Common.DirectoryCopier;
using Maps.Analytics.Plugin.Common.MiningTags.Validation;
using Maps.Analytics.Plugin.Common.PositionCalculator;
using Maps.Analytics.Plugin.Common.Settings;
using Maps.Analytics.Plugin.Common.TaskWrap;
using Maps.Analytics.Plugin.Controls.ContextMenu;
using Maps.Analytics.Plugin.Controls.MenuBar;
using Maps.Analytics.Plugin.Controls.QuantModeControl;
using Maps.Analytics.Plugin.Controls.SettingsTab;
using Maps.Analytics.Plugin.Controls.SetupTab;
using Maps.Analytics.Plugin.Controls.StatusBarItem;
using Maps.Analytics.Plugin.Controls.Workflow;
using Maps.Analytics.Plugin.Controls.Workflow.SegmentationWizard;
using Maps.Analytics.Plugin.Controls.Workflow.SegmentationWizard.Common;
using Maps.Analytics.Plugin.Controls.Workflow.SegmentationWizard.Steps;
using Maps.Analytics.Plugin.Controls.Workflow.SegmentationWizard.ViewModels;
using Maps.Analytics.Plugin.Controls.Workflow.SegmentationWizard.Views;
using Maps.Analytics.Plugin.Jobs;
using Maps.Analytics.Plugin.PublicServices.AnalyticsProvider;
using Maps.Analytics.Plugin.Services;
using Maps.Analytics.Plugin.Services.AnalyticsDatasetStorageService;
using Maps.Analytics.Plugin.Services.AnalyticsLayerDataService;
using Maps.Analytics.Plugin.Services.AnalyticsLayerExportHandler;
using Maps.Analytics.Plugin.Services.AnalyticsTileLayerNameMonitor;
using Maps.Analytics.Plugin.Services.AnalyticsVisibleLayerPropertiesService;
using Maps.Analytics.Plugin.Services.BseCalibrationService;
using Maps.Analytics.Plugin.Services.BseStandardPositioningService;
using Maps.Analytics.Plugin.Services.ConfigurationService;
using Maps.Analytics.Plugin.Services.FdiLoggerService;
using Maps.Analytics.Plugin.Services.FdiService;
using Maps.Analytics.Plugin.Services.MineralogyCsvImportService;
using Maps.Analytics.Plugin.Services.MineralogyTileSetExportService;
using Maps.Analytics.Plugin.Services.MineralogyTileSyncService;
using Maps.Analytics.Plugin.Services.MiningTagSuggestionService;
using Maps.Analytics.Plugin.Services.MreDatabaseService;
using Maps.Analytics.Plugin.Services.NanominAppService;
using Maps.Analytics.Plugin.Services.NanominDatabaseService;
using Maps.Analytics.Plugin.Services.NanominWcfService;
using Maps.Analytics.Plugin.Services.RecipeService;
using Maps.Analytics.Plugin.Services.SampleFiducialService;
using Maps.Analytics.Plugin.Services.SegmentationSettingsFileHandlerService;
using Maps.Analytics.Plugin.Services.TemplateService;
using Maps.Analytics.Plugin.Services.VeloxService;
using Maps.Common.PerseusBase;
using Maps.Common.Services;
using Maps.Common.Services.Logging;
using Maps.Common.Utils;
using Maps.Licensing.Interfaces;
using Maps.Plugins.Interfaces;
using Maps.Plugins.Interfaces.Controls;
using Maps.Plugins.Interfaces.Services;
using Maps.Plugins.Interfaces.Services.AnalyticsService;
using Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider;
using Maps.Plugins.Interfaces.Services.DialogFactoryService;
using Maps.Plugins.Interfaces.Services.DialogService;
using Maps.Plugins.Interfaces.Services.ViewLookupService;
using Maps.Plugins.Interfaces.Workflow;
using Maps.Plugins.Services.Services.AutomationStateService;
using Maps.Plugins.ViewModels;
using SystemInterface.IO;
using SystemWrapper.IO;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Controls;
using AnalyticsSettings = Maps.Analytics.Plugin.Common.Settings.AnalyticsSettings;
using MineralogyCsvImportService = Maps.Analytics.Plugin.Services.MineralogyCsvImportService.MineralogyCsvImportService;
using MineralogyCsvImportValidation = Maps.Analytics.Plugin.Services.MineralogyCsvImportService.MineralogyCsvImportValidation;
using Fei.Applications.NanoMineral.Database.Fluent.Provider;
using Fei.Applications.NanoMineral.Database.MigratorService;
using Fei.Applications.NanoMineral.Database.MigratorService.Interfaces;
using NanoMineralModel.LogicMigrations;
using NanoMineralModel.MineralDatabase;
using Nano.Utils.Common.Databases;
using Fei.Applications.NanoMineral.BasicTypes.MapsAcquisitionData;

namespace Maps.Analytics.Plugin
{
    /// <summary>
    /// MEF's InheritedExport exports this class, and any class derived from it, under the
    /// IPluginFactory contract, so the host can discover the plugin without naming the type.
    /// </summary>
    [InheritedExport(typeof(IPluginFactory))]
    public class AnalyticsPlugin : IAnalyticsPlugin
    {
        /// <summary>
        /// Used both for the folder under the current version's app-data path and for the folder
        /// looked up under each legacy app-data directory, so the two names always match.
        /// </summary>
        internal const string MineralogyFolderName = "Mineralogy";

        /// <summary>
        /// Filled during setup, in order: the segmentation wizard is added while services are
        /// registered, and the BSE calibration workflow is added later while controls are
        /// registered. The list stays empty when neither is set up.
        /// </summary>
        private readonly List<IWorkflow> _workflows = new List<IWorkflow>();

        /// <summary>
        /// Assigned once in Initialize. The forwarding lambdas in RegisterCoreServices read this
        /// field each time they run, not at registration.
        /// </summary>
        private IServiceLocator _serviceFactory;
        /// <summary>
        /// Set in Initialize before any service is registered, because the segmentation settings
        /// and mining tag suggestion registrations pass this path on.
        /// </summary>
        internal string MineralogySystemDataDir { get; private set; }

        public void Initialize(IServiceLocator serviceFactory)
        {
            _serviceFactory = serviceFactory;

            // The configuration provider is taken from the host locator directly, because nothing
            // has been registered in AnalyticsServices yet at this point.
            var configurationProvider = serviceFactory.GetService<IConfigurationProvider>();
            MineralogySystemDataDir = Path.Combine(configurationProvider.CurrentVersionAppDataFullPath, MineralogyFolderName);

            // Must run after MineralogySystemDataDir is set, since the migration reads that
            // property. An exception from a failed copy propagates out of Initialize and skips all
            // registration below.
            MigrateMineralogyIfNeeded(configurationProvider);

            // The order matters. Core services, including the license service, are registered
            // inside RegisterServices, and RegisterControls both checks licenses and resolves
            // IConfigurationService and IMineralogyCsvImportService, so controls must come after
            // services.
            RegisterIoWrappers();
            RegisterServices();
            RegisterControls();

            // Runs on the thread pool and is not awaited, so Initialize returns before the
            // analytics services finish initializing; anything thrown there is logged, as it does
            // not reach the caller.
            Task.Run(() => AnalyticsServices.Current.InitializeServices())
                .ContinueWith(t => Maps.Plugins.Services.Log.Error("Failed to initialize the analytics services", t.Exception), TaskContinuationOptions.OnlyOnFaulted);
        }

        /// <summary>
        /// Adds the setup tab, quant-mode control and tile context menu for every install. The
        /// status bar item, the settings tab, the mineralogy menus and the BSE calibration workflow
        /// are added only when the matching license or configuration flag allows them.
        /// </summary>
        private void RegisterControls()
        {
            var uiPopulationService = _serviceFactory.GetService<IUIPopulationService>();
            uiPopulationService.AddControl(new SetupTabControl());
            uiPopulationService.AddControl(new QuantModeControlPlugin());

            var menuPopulationService = MapsServices.GetService<IMenuPopulationService>();
            // This context-menu entry is registered before the license check, so it appears even
            // without any license. The factory builds a new view and view model each time it is
            // called.
            menuPopulationService.RegisterMenuAddon("mainViewerContextMenu", PluginGuid, guid => new TileContextMenuView
                                                                                                {
                                                                                                    DataContext = new TileContextMenuViewModel(
                                                                                                    MapsServices.GetService<ISelectionService>(),
                                                                                                    MapsServices.GetService<IConfigurationProvider>(), new DirectoryWrap())
                                                                                                });
            // IsLicensed is true when either the analytics or the mineralogy license is activated,
            // so a mineralogy-only install still gets the status bar and settings tab.
            if (IsLicensed)
            {
                uiPopulationService.AddControl(new StatusBarItemControl());

                // A single settings model instance is shared by the settings tab view model and,
                // when mineralogy is licensed, the menu-bar view model, so changes made in one are
                // seen by the other.
                var settingsModel = new AnalyticsSettings();
                var view = new AnalyticsSettingsView();
                var viewModel = new AnalyticsSettingsViewModel(settingsModel);
                view.DataContext = viewModel;

                // The settings tab is shown under the display name "Analytics" and is tied to this
                // plugin's GUID.
                uiPopulationService.AddControl(new SettingsTabControlPlugin(view, PluginGuid, "Analytics", settingsModel, false));

                if (IsMineralogyLicensed)
                {
                    menuPopulationService.RegisterMenuAddon("mainViewerContextMenu", PluginGuid,
                                                            guid => new AddMineralogyFiducialContextMenuView { DataContext = new AddMineralogyFiducialContextMenuViewModel() });

                    menuPopulationService.RegisterMenuAddon("menuBar", PluginGuid,
                                                            menuGuid => new AnalyticsMenuItems
                                                                {
                                                                    DataContext =
                                                                        new AnalyticsMenuItemsViewModel
                                                                            (AnalyticsServices.Get<IMineralogyCsvImportService>(), MapsServices.GetService<IDialogService>(),
                                                                                MapsServices.GetService<IDialogFactoryService>(), settingsModel)
                                                                });
                }

                // Resolved here at control time, so the configuration read happens after all
                // service registration. The BSE calibration workflow is created only when the
                // configuration reports support for it.
                var configurationService = AnalyticsServices.Get<IConfigurationService>();
                if (configurationService.Configuration.BseCalibrationSupported)
                {
                    SetupBseCalibrationWorkflow(uiPopulationService);
                }
            }
        }

        /// <summary>
        /// Registers factories that return new wrapper instances for file, directory and path
        /// access. Services later obtain file-system access through these interfaces from
        /// AnalyticsServices.
        /// </summary>
        private void RegisterIoWrappers()
        {
            AnalyticsServices.Register<IFile>(() => new FileWrap());
            AnalyticsServices.Register<IDirectory>(() => new DirectoryWrap());
            AnalyticsServices.Register<IPath>(() => new PathWrap());
        }

        /// <summary>
        /// Core host services are registered first, because later steps in this method call
        /// AnalyticsServices.Get immediately, for example for the license and configuration
        /// services. Those immediate calls only succeed for types registered above them.
        /// </summary>
        private void RegisterServices()
        {
            RegisterCoreServices();

            // Registers the plugin itself, so services resolving IAnalyticsPlugin get this same
            // instance back.
            AnalyticsServices.Register<IAnalyticsPlugin>(() => this);
            AnalyticsServices.Register<IFdiLoggerService>(() => new FdiLoggerService());

            AnalyticsServices.Register<ITemplateService>(() => new TemplateService());
            AnalyticsServices.Register<IFdiProviderFactory>(() => new FdiProviderFactory());
            AnalyticsServices.Register<IFdiService>(() => new FdiService());
            AnalyticsServices.Register<IVeloxService>(() => new VeloxService());

            AnalyticsServices.Register<IConfigurationService>(() => new ConfigurationService());
            AnalyticsServices.Register<IDirectoryCopierFactory>(() => new DirectoryCopierFactory());
            AnalyticsServices.Register<IAnalyticsDatasetStorageService>(() => new AnalyticsDatasetStorageService());
            AnalyticsServices.Register<IAnalyticsVisibleLayerPropertiesService>(() => new AnalyticsVisibleLayerPropertiesService(_serviceFactory));

            // Created once and captured by reference. The layer data service factory here and the
            // Nanomin database service factory share this single helper.
            INanominLayerDataHelper layerDataHelper = new NanominLayerDataHelper(_serviceFactory.GetService<IConfigurationProvider>());
            AnalyticsServices.Register<IAnalyticsLayerDataService>(() => new AnalyticsLayerDataService(_serviceFactory, layerDataHelper));
            // The instance is not stored anywhere. Only the effects of its constructor remain
            // after this line.
            new AnalyticsTileLayerNameMonitor();
            MapsServices.Current.AddService(new AnalyticsLayerExportHandler());

            // The microscope manager is looked up when this factory runs, not at registration. It
            // is null if no connected manager is found at that moment.
            AnalyticsServices.Register<ISampleFiducialService>(() => new SampleFiducialService(MapsServices.GetService<IHolderService>(),
                GetOnlineMicroscopeManager(), AnalyticsServices.Get<IAnalyticsLayerDataService>(), MapsServices.GetService<ILayersManagerService>(),
                new AnalyticsAnnotationManager(), MapsServices.GetService<IProjectManagerService>(), MapsServices.GetService<ISelectionService>()));

            // The holder service, CSV parser and tile-set templates service are created or
            // resolved once. Both the import service and its validation object receive these same
            // instances.
            var holderService = MapsServices.GetService<IHolderService>();
            var csvParser = new MeasurementSetupCsvParser();
            var tileSetTemplatesService = MapsServices.GetService<ITileSetTemplatesService>();

            // This factory also calls Get for IMiningTagValidationFactory, which is registered
            // only on a later line. It therefore works only as long as the factory runs after
            // registration finishes.
            AnalyticsServices.Register<IMineralogyCsvImportService>(() =>
                new MineralogyCsvImportService(MapsServices.GetService<ILayersManagerService>(), csvParser, holderService,
                    tileSetTemplatesService, AnalyticsServices.Get<IAnalyticsLayerDataService>(),
                    new MineralogyCsvImportValidation(holderService, csvParser, tileSetTemplatesService, AnalyticsServices.Get<IMiningTagValidationFactory>(),
                        AnalyticsServices.Get<IAnalyticsService>(), MapsServices.GetService<IDialogService>(), MapsServices.GetService<ICoreDialogService>()), AnalyticsServices.Get<IMicroscopeManager>()));

            AnalyticsServices.Register<IMiningTagValidationFactory>(() => new MiningTagValidationFactory());

            // Mineralogy services are set up before the provider block below.
            // SetupMineralogySpecificServices also builds the segmentation wizard, so that
            // workflow exists only with a mineralogy license.
            if (IsMineralogyLicensed)
            {
                SetupMineralogySpecificServices(layerDataHelper);
            }

            if (IsLicensed)
            {
                // Both providers are registered so either can be resolved later, but only one of
                // them is handed to the host analytics service below.
                AnalyticsServices.Register<IFdiAnalyticsProvider>(() => new FdiAnalyticsProvider());
                AnalyticsServices.Register<IVeloxAnalyticsProvider>(() => new VeloxAnalyticsProvider());
               
                var analyticsService = MapsServices.GetService<IAnalyticsService>();
                var isVeloxDeviceSelected = AnalyticsServices.Get<IConfigurationService>().Configuration.IsVeloxSelected;
                // The cast gives the conditional expression a common type. With IsVeloxSelected
                // true the Velox provider is chosen, otherwise the FDI provider. The choice is
                // read from configuration once, during startup.
                var selectedProvider = isVeloxDeviceSelected
                    ? (IAnalyticsProvider)AnalyticsServices.Get<IVeloxAnalyticsProvider>()
                    : AnalyticsServices.Get<IFdiAnalyticsProvider>();

                analyticsService.SetAnalyticsProvider(selectedProvider);
            }
        }

        /// <summary>
        /// Builds the four-step segmentation wizard. The workflow object is created first, and
        /// every step and strength calculator receives it. Each step then gets a view model, a view
        /// and a container, and the containers are added to the UI. The step order in the list (BSE
        /// threshold, particle split, grain split, save settings) is the order the wizard presents
        /// them.
        /// </summary>
        private void CreateSampleSegmentationWizardWorkflow()
        {
            var dialogService = MapsServices.GetService<IDialogService>();
            var dispatcherService = MapsServices.GetService<IDispatcherService>();
            var histogramService = MapsServices.GetService<IHistogramService>();

            // Calls Get for the segmentation settings file handler service right away. That
            // registration is made earlier in SetupMineralogySpecificServices, which is why this
            // method is called after it there.
            var segmentationWizardWorkflow = new SegmentationWizardWorkflow(MapsServices.GetService<IWorkflowService>(),
                AnalyticsServices.Get<ISegmentationSettingsFileHandlerService>(), dispatcherService);

            var bseThresholdStep = new BseThresholdStep(segmentationWizardWorkflow, AnalyticsServices.Get<IMicroscopeManager>(), AnalyticsServices.Get<IDialogService>());
            var particleSplitCalculator = new ParticleSplitStrengthCalculator(segmentationWizardWorkflow);
            var grainSplitCalculator = new GrainSplitStrengthCalculator(segmentationWizardWorkflow);
            var particleSplitStep = new ParticleSplitStep(segmentationWizardWorkflow, particleSplitCalculator);
            var grainSplitStep = new GrainSplitStep(segmentationWizardWorkflow, grainSplitCalculator);
            var settingsStep = new SaveSettingsStep(segmentationWizardWorkflow, AnalyticsServices.Get<ISegmentationSettingsFileHandlerService>());

            // Steps must be assigned before the step controls are added to the UI, so that the
            // workflow is complete when the host sees its steps.
            segmentationWizardWorkflow.Steps = new List<IWorkflowStep> { bseThresholdStep, particleSplitStep, grainSplitStep, settingsStep };

            var bseThresholdViewModel = new BseThresholdStepViewModel(bseThresholdStep, histogramService, dialogService, dispatcherService);
            var particleSplitViewModel = new ParticleSplitStepViewModel(particleSplitStep, dialogService, dispatcherService);
            var grainSplitViewModel = new GrainSplitStepViewModel(grainSplitStep, dialogService, dispatcherService);
            var settingsViewModel = new SaveSettingsStepViewModel(settingsStep);

            var bseThresholdView = new BseThresholdStepView { DataContext = bseThresholdViewModel };
            var particleSplitView = new ParticleSplitStepView { DataContext = particleSplitViewModel };
            var grainSplitView = new GrainSplitStepView { DataContext = grainSplitViewModel };
            var saveSettingsView = new SaveSettingsStepView { DataContext = settingsViewModel };

            // Each container pairs a step with its view. This pairing is what lets the UI
            // population service show the right view for a step.
            var bseThresholdStepControl = new WorkflowStepControlContainer(bseThresholdStep, bseThresholdView);
            var particleSplitStepControl = new WorkflowStepControlContainer(particleSplitStep, particleSplitView);
            var grainSplitStepControl = new WorkflowStepControlContainer(grainSplitStep, grainSplitView);
            var saveSettingsStepControl = new WorkflowStepControlContainer(settingsStep, saveSettingsView);

            var uiPopulationService = MapsServices.GetService<IUIPopulationService>();

            uiPopulationService.AddControl(bseThresholdStepControl);
            uiPopulationService.AddControl(particleSplitStepControl);
            uiPopulationService.AddControl(grainSplitStepControl);
            uiPopulationService.AddControl(saveSettingsStepControl);

            _workflows.Add(segmentationWizardWorkflow);
        }

        /// <summary>
        /// Registers the mineralogy-only services. The call order matters because several setup
        /// methods resolve services immediately. BSE calibration comes before the Nanomin database,
        /// which needs IBseCalibrationService when its factory runs. The database comes before the
        /// Nanomin service, which resolves INearbyMineralFinderService at once. The Nanomin service
        /// comes before the export job engine, which resolves INanominAppService at once.
        /// </summary>
        private void SetupMineralogySpecificServices(INanominLayerDataHelper layerDataHelper)
        {
            AnalyticsServices.Register<IDataContractSerializerWrapperFactory>(() => new DataContractSerializerWrapperFactory());
            AnalyticsServices.Register<INanominBsePyramidInfo>(() => new NanominBsePyramidInfo());
            AnalyticsServices.Register<IMineralogyTileSetExportService>(() => new MineralogyTileSetExportService(new DirectoryWrap(), AnalyticsServices.Get<IConfigurationService>(), new WriteAccessChecker()));
            // The handler receives MineralogySystemDataDir as its data folder, so the value set in
            // Initialize is passed in here.
            AnalyticsServices.Register<ISegmentationSettingsFileHandlerService>(() => new SegmentationSettingsFileHandlerService(new ImageProcessing.SampleSegmentation.SampleSegmentationSettingsFileHandler(), AnalyticsServices.Get<IConfigurationProvider>(), MapsServices.GetService<IDialogService>(), MineralogySystemDataDir));
            
            SetupBseCalibrationService();
            SetupNanominDatabaseService(layerDataHelper);
            SetupNanominService();

            SetupMiningTagSuggestionServices();

            SetupMineralogyExportJobEngine();

            CreateSampleSegmentationWizardWorkflow();
            // Registered under the concrete MineralogyTileSyncService type rather than an
            // interface, so consumers must request that exact type to resolve it.
            AnalyticsServices.Register<MineralogyTileSyncService>(() => new MineralogyTileSyncService(AnalyticsServices.Get<INanominDatabaseService>(),
                MapsServices.GetService<ILayersManagerService>(), MapsServices.GetService<IDialogService>(),
                new TaskWrapper()));
        }

        /// <summary>
        /// Builds the export job engine at setup time. The exporter and the process factory share
        /// one DirectoryActionFactory, and every Get call in this method runs immediately, so each
        /// of those services must already be registered.
        /// </summary>
        private void SetupMineralogyExportJobEngine()
        {
            var directoryActionFactory = new DirectoryActionFactory();

            IMineralogyDataExporter exporter = new MineralogyDataExporter(AnalyticsServices.Get<IAnalyticsDatasetStorageService>(),
                AnalyticsServices.Get<IDirectory>(), AnalyticsServices.Get<IConfigurationProvider>(),
                AnalyticsServices.Get<IAnalyticsLayerDataService>(), new MapsMineralogyDataFileHandler(), directoryActionFactory);

            var jobProcessFactory = new MineralogyExportProcessFactory(AnalyticsServices.Get<INanominAppService>(),
                AnalyticsServices.Get<INanominDatabaseService>(),
                new BseStitchedPyramidFinder(), new PositionsCalculator(), exporter, directoryActionFactory);

            // The job engine is added to the host's job engine service, not to AnalyticsServices.
            // It is created once during setup.
            MapsServices.GetService<IAddJobEngineService>().AddJobEngine(new MineralogyExportJobEngine(jobProcessFactory, AnalyticsServices.Get<IConfigurationService>(),
                AnalyticsServices.Get<IDialogService>(), AnalyticsServices.Get<IMineralogyTileSetExportService>()));

        }

        /// <summary>
        /// Builds one chain of objects: WCF service, then app service, then MRE sync service, then
        /// MRE database service, then recipe service. Each registered factory returns the same
        /// already-built instance, so all consumers share them.
        /// </summary>
        private void SetupNanominService()
        {
            NanominWcfService nanominWcfService = new NanominWcfService();

            NanominAppService nanominAppService =
                new NanominAppService(nanominWcfService, new NetworkToUncPathConverter(), AnalyticsServices.Get<IDispatcherService>());
            MreDatabaseSyncService mreDatabaseSyncService = new MreDatabaseSyncService(nanominAppService);
            // INearbyMineralFinderService is resolved immediately. It was registered in
            // SetupNanominDatabaseService, which runs just before this method.
            MreDatabaseService mreDatabaseService = new MreDatabaseService(new MreDatabaseAccessorFactory(AnalyticsServices.Get<INearbyMineralFinderService>()), mreDatabaseSyncService);
            RecipeService recipeService = new RecipeService(mreDatabaseService, nanominAppService);

            AnalyticsServices.Register<INanominAppService>(() => nanominAppService);
            AnalyticsServices.Register<IMreDatabaseSyncService>(() => mreDatabaseSyncService);
            AnalyticsServices.Register<IMreDatabaseService>(() => mreDatabaseService);
            AnalyticsServices.Register<IRecipeService>(() => recipeService);

            // Connection attempts start only after all four services are registered, so anything
            // triggered by a connection can already resolve them.
            nanominWcfService.StartConnectionAttempts();
        }


        /// <summary>
        /// Sets up database access. A migrator service with a cache and a single provider is
        /// combined with a live-time logic migration into a context factory. The database factory
        /// is built on that context factory and handed to the database service factory.
        /// </summary>
        private void SetupNanominDatabaseService(INanominLayerDataHelper layerDataHelper)
        {
            // Registered first, because the next line resolves it immediately to build the mineral
            // service.
            AnalyticsServices.Register<INearbyMineralFinderService>(() => new NearbyMineralFinderServiceAsNullOnly());

            ILogicMigration logicMigration = new MineralLiveTimeLogicMigration(new MineralService(AnalyticsServices.Get<INearbyMineralFinderService>()));

            IMigratedDatabaseCache migratedDatabaseCache = new MigratedDatabaseCacheManager();
            MigratorService migratorService = new MigratorService(migratedDatabaseCache);
            MigratorProvider migratorProvider = new MigratorProvider();
            migratorService.AddProvider(migratorProvider);

            IXRayDbContextFactoryFactory xRayDbContextFactoryFactory = new XRayDbContextFactoryFactory(logicMigration, migratorService);

            // The stitching service is resolved now from the host, so the calculator is fixed to
            // the instance that is current during setup.
            StitchingCalculator stitchingCalculator = new StitchingCalculator(MapsServices.GetService<IStitchingService>());

            NanominDatabaseFactory nanominDatabaseFactory = new NanominDatabaseFactory(xRayDbContextFactoryFactory);
            // Its factory reads IBseCalibrationService, the layer data service and the
            // configuration service when it runs. All three are registered before this line.
            AnalyticsServices.Register<INanominDatabaseService>(() => new NanominDatabaseService(stitchingCalculator, layerDataHelper, nanominDatabaseFactory,
                new ImagePyramidReader(), new NanominBsePyramidInfo(), AnalyticsServices.Get<IBseCalibrationService>(),
                AnalyticsServices.Get<IAnalyticsLayerDataService>(), AnalyticsServices.Get<IConfigurationService>(), MapsServices.GetService<IAnalyticsService>()));
        }

        /// <summary>
        /// Almost every entry forwards to the host locator through _serviceFactory each time it is
        /// resolved. IPluginInteroperability returns this plugin, and the microscope manager entry
        /// runs GetOnlineMicroscopeManager instead.
        /// </summary>
        private void RegisterCoreServices()
        {
            AnalyticsServices.Register<ILoggingService>(() => _serviceFactory.GetService<ILoggingService>());
            AnalyticsServices.Register<IPluginInteroperability>(() => this);

            AnalyticsServices.Register<ILicenseService>(() => _serviceFactory.GetService<ILicenseService>());

            AnalyticsServices.Register<IConfigurationProvider>(() => _serviceFactory.GetService<IConfigurationProvider>());
            AnalyticsServices.Register<ISelectionService>(() => _serviceFactory.GetService<ISelectionService>());
            AnalyticsServices.Register<ILayersManagerService>(() => _serviceFactory.GetService<ILayersManagerService>());
            AnalyticsServices.Register<IApplicationService>(() => _serviceFactory.GetService<IApplicationService>());
            AnalyticsServices.Register<IDialogService>(() => _serviceFactory.GetService<IDialogService>());
            AnalyticsServices.Register<IDialogFactoryService>(() => _serviceFactory.GetService<IDialogFactoryService>());
            AnalyticsServices.Register<IAcquisitionJobDirector>(() => _serviceFactory.GetService<IAcquisitionJobDirector>());
            AnalyticsServices.Register<IProcessingJobDirector>(() => _serviceFactory.GetService<IProcessingJobDirector>());
            // Registered as a method group, so every resolution searches again for a connected
            // manager and may return null.
            AnalyticsServices.Register<IMicroscopeManager>(GetOnlineMicroscopeManager);

            AnalyticsServices.Register<IViewLookupService>(() => _serviceFactory.GetService<IViewLookupService>());
            AnalyticsServices.Register<IDispatcherService>(() => _serviceFactory.GetService<IDispatcherService>());
            AnalyticsServices.Register<IStitchingService>(() => _serviceFactory.GetService<IStitchingService>());
            AnalyticsServices.Register<IWorkflowService>(() => _serviceFactory.GetService<IWorkflowService>());

            AnalyticsServices.Register<IAnalyticsService>(() => _serviceFactory.GetService<IAnalyticsService>());

            AnalyticsServices.Register<IAutomationStateService>(() => _serviceFactory.GetService<IAutomationStateService>());
        }

        /// <summary>
        /// Scans the host's microscope managers in the order the host returns them and picks the
        /// first with IsConnected true. With no managers, or none connected, it returns null. For
        /// example, with managers A (not connected) and B (connected), it returns B.
        /// </summary>
        private IMicroscopeManager GetOnlineMicroscopeManager()
        {
            IMicroscopeManager microscopeManager = null;
            var microscopeManagers = MapsServices.GetServices<IMicroscopeManager>();
            foreach (var mgr in microscopeManagers)
            {
                if (mgr.IsConnected)
                {
                    microscopeManager = mgr;
                    break;
                }
            }

            return microscopeManager;
        }

        private void SetupBseCalibrationService()
        {
            var configProvider = MapsServices.GetService<IConfigurationProvider>();
            var analyticsService = MapsServices.GetService<IAnalyticsService>();
            var fileWrap = new FileWrap();
            // Lazy delays building the file handler until first use. The BSE calibration service
            // factory and the IBseCalibrationFileHandler factory both read this same Lazy, so they
            // share one handler instance.
            var bseCalibrationFileHandler = new Lazy<BseCalibrationFileHandler>(() => new BseCalibrationFileHandler(new PathWrap(), fileWrap, new DirectoryWrap(),
                new BseCalibrationFileSettings(configProvider, new PathWrap()), new DataContractSerializerWrapperFactory(), 
                AnalyticsServices.Get<IMicroscopeManager>(), analyticsService, new BseStandardLocationsFactory()));

            // The FileWrap instance created above is shared by this service and the file handler.
            // INanominAppService is resolved when this factory runs; it is registered later, in
            // SetupNanominService.
            AnalyticsServices.Register<IBseCalibrationService>(() => new BseCalibrationService(AnalyticsServices.Get<IMicroscopeManager>(), fileWrap, bseCalibrationFileHandler.Value, analyticsService, AnalyticsServices.Get<INanominAppService>(), new BseCalibrationFactory()));
            AnalyticsServices.Register<IBseStandardPositioningService>(() => new BseStandardPositioningService());
            AnalyticsServices.Register<IBseCalibrationFileHandler>(() => bseCalibrationFileHandler.Value);
        }

        private void SetupMiningTagSuggestionServices()
        {
            // The suggestions file handler is given MineralogySystemDataDir, so suggestion files
            // are kept in the current version's mineralogy folder.
            AnalyticsServices.Register<IMiningTagSuggestionsFileHandler>(() => new MiningTagSuggestionsFileHandler(MineralogySystemDataDir));
            AnalyticsServices.Register<IMiningTagSuggestionService>(() => new MiningTagSuggestionService());
        }

        /// <summary>
        /// Builds a one-step workflow, adds the step's control to the UI, and records the workflow.
        /// It is only called when licensed and the configuration reports BSE calibration support.
        /// </summary>
        private void SetupBseCalibrationWorkflow(IUIPopulationService uiPopulationService)
        {
            var bseCalibrationWorkflow = new BseCalibrationWorkflow();
            var step = new BseCalibrationWorkflowStep();
            bseCalibrationWorkflow.Steps = new List<IWorkflowStep> { step };

            var viewModel = new BseCalibrationWorkflowStepViewModel(step);
            var view = new BseCalibrationWorkflowStepView { DataContext = viewModel };

            var stepControl = new WorkflowStepControlContainer(step, view);
            uiPopulationService.AddControl(stepControl);

            _workflows.Add(bseCalibrationWorkflow);
        }

        /// <summary>
        /// Migration happens only when the current mineralogy folder does not exist yet. The folder
        /// is created before copying and removed again if the copy fails part-way, so the next
        /// start retries it.
        /// </summary>
        private void MigrateMineralogyIfNeeded(IConfigurationProvider configurationProvider)
        {
            string defaultMineralogyPath = MineralogySystemDataDir;
            // An existing folder, even an empty one, stops migration. Because the folder is
            // created before the loop, a start with no legacy folder leaves it empty and later
            // starts skip migration.
            if (!Directory.Exists(defaultMineralogyPath))
            {
                Directory.CreateDirectory(defaultMineralogyPath);

                // Legacy directories are checked in the order the provider lists them. Only the
                // first one that has a Mineralogy subfolder is copied, then the loop breaks. For
                // example, given dirs X (no subfolder) and Y (has it), only Y is copied.
                foreach (var legacyAppDataDir in configurationProvider.LegacyVersionAppDataDirs)
                {
                    string oldMineralogyPath = Path.Combine(legacyAppDataDir, MineralogyFolderName);
                    if (Directory.Exists(oldMineralogyPath))
                    {
                        var directoryCopier = new DirectoryCopier(oldMineralogyPath, defaultMineralogyPath);
                        try
                        {
                            directoryCopier.Copy();
                        }
                        catch (Exception)
                        {
                            // The delete is recursive because the copy may have written part of
                            // the tree. The rethrow then aborts Initialize.
                            Directory.Delete(defaultMineralogyPath, true);
                            throw;
                        }
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Returns null for every T, so callers of this member get no service from this plugin.
        /// </summary>
        public T GetService<T>() where T : class
        {
            return null;
        }

        /// <summary>
        /// Returns a new empty list on each call, whatever T is.
        /// </summary>
        public IEnumerable<T> GetServices<T>() where T : class
        {
            return new List<T>();
        }

        #region PluginBase implementation

        /// <summary>
        /// The plugin's identity, used when registering menu add-ons and the settings tab.
        /// </summary>
        public Guid PluginGuid => Properties.PluginIds.AnalyticsPlugin;

        /// <summary>
        /// Returns the internal list itself, not a copy, so changes made by a caller also change
        /// the plugin's workflow list.
        /// </summary>
        public IList<IWorkflow> GetWorkflows()
        {
            return _workflows;
        }

        public void InitializeWorkflows(IWorkflowCreator creator)
        { }

        public string DisplayName => "Analytics";

        /// <summary>
        /// Reports the version of the assembly this plugin's code is in.
        /// </summary>
        public Version Version => Assembly.GetExecutingAssembly().GetName().Version;

        /// <summary>
        /// Active mirrors IsLicensed, so the plugin counts as active when either license is
        /// activated.
        /// </summary>
        public bool Active => IsLicensed;

        public bool IsLicensed => IsAnalyticsLicensed || IsMineralogyLicensed;

        /// <summary>
        /// Each read queries the license service again, so the value follows license changes after
        /// startup. It only works once ILicenseService is registered in RegisterCoreServices.
        /// </summary>
        public bool IsAnalyticsLicensed => AnalyticsServices.Get<ILicenseService>().GetLicense(LicenseOptionName.SelectAnalytics_V0).IsActivated;

        public bool IsMineralogyLicensed => AnalyticsServices.Get<ILicenseService>().GetLicense(LicenseOptionName.Mineralogy_V0).IsActivated;

        /// <summary>
        /// FDI is closed before Velox. If CloseFdi throws, the Velox close is not reached.
        /// </summary>
        public void Close()
        {
            AnalyticsServices.Get<IFdiService>().CloseFdi();
            AnalyticsServices.Get<IVeloxService>().Close();
        }

        /// <summary>
        /// This list is created once per instance and lists the SEM and TEM plugins, so the host
        /// can initialize those plugins before this one.
        /// </summary>
        public IList<Guid> InitializationDependencies { get; } = new List<Guid>
        {
            Properties.PluginIds.SemPlugin, Properties.PluginIds.TemPlugin
        };

        public IApplicationState DefaultState => null;

        /// <summary>
        /// A new empty list is built on each read, so this plugin reports no plugin dependencies.
        /// </summary>
        public IList<Guid> PluginDependencies => new List<Guid>();

        #endregion
    }
}
