/*
 * Runs mineralogy export jobs end to end through a real JobDirector and MineralogyExportJobEngine
 * over temporary folders. The Nanomin database, the Nanomin app and the dialog service are Rhino
 * stubs, and the tests inspect their recorded calls. SetUp builds a layer whose data folder holds
 * a measurement file and a BSE pyramid tile, wires both service locators, and assembles the
 * exporter, process factory and export service that the engine uses. Tests cover a full export,
 * name clashes, an invalid export location, a stop and a missing data folder; the last two tests
 * build the copy and classification steps directly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using FluentAssertions;
using Maps.Analytics.Plugin.Common;
using Maps.Analytics.Plugin.Common.PositionCalculator;
using Maps.Analytics.Plugin.Services;
using Maps.Analytics.Plugin.Services.AnalyticsDatasetStorageService;
using Maps.Analytics.Plugin.Services.AnalyticsLayerDataService;
using Maps.Analytics.Plugin.Services.ConfigurationService;
using Maps.Analytics.Plugin.Services.MineralogyTileSetExportService;
using Maps.Analytics.Plugin.Services.NanominAppService;
using Maps.Analytics.Plugin.Services.NanominDatabaseService;
using Maps.Common.PerseusBase;
using Maps.Common.Services;
using Maps.Common.Services.ServiceContainer;
using Maps.Common.Utils;
using Maps.Plugins.Interfaces;
using Maps.Plugins.Interfaces.Services;
using Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider;
using Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.Dataset;
using Maps.Plugins.Interfaces.Services.DialogService;
using Maps.Plugins.Services.AnalyticsService;
using Maps.Plugins.Services.Host;
using Maps.Plugins.Services.ServiceLocator;
using NUnit.Framework;
using Rhino.Mocks;
using SystemInterface.IO;
using SystemWrapper.IO;
using MessageDialog = Maps.Plugins.Interfaces.Services.DialogFactoryService.Dialogs.MessageDialog;

namespace Maps.Analytics.Plugin.Jobs
{
    /// <summary>
    /// The export job engine as SetupMineralogyExportJobEngine builds it, run by the host's job
    /// director; only the Nanomin database, the Nanomin server and the dialogs are stubs.
    /// </summary>
    public class MineralogyExportJobEngineTests
    {
        // Plain statics: the engine works on a thread-pool thread that must reach the same locators.
        private static ServiceContainer host;
        /// <summary>
        /// Both are replaced in each SetUp. The location-provider lambdas set there read these
        /// fields each time they are called, so they see the new instances.
        /// </summary>
        private static ServiceLocator local;

        private string root;
        private string dataDir;
        private string exportDir;
        private string staging;
        private ConfigurationService configurationService;
        private MineralogyTileSetExportService exportService;
        private INanominDatabaseService database;
        private INanominAppService nanominApp;
        private IDialogService dialogs;
        private IAnalyticsDataset dataset;
        private TileLayer layer;
        private HostAnalyticsService analytics;
        private MineralogyExportJobEngine engine;
        private JobDirector director;

        [SetUp]
        public void SetUp()
        {
            // The lambdas capture the static fields rather than their current values, so assigning
            // host and local further down still takes effect.
            MapsServices.SetLocationProvider(() => host);
            AnalyticsServices.SetLocationProvider(() => local);
            // A GUID suffix gives each test its own folder tree, and TearDown deletes it.
            root = Path.Combine(Path.GetTempPath(), "ExportJobTests_" + Guid.NewGuid().ToString("N"));
            exportDir = Path.Combine(root, "Export");
            Directory.CreateDirectory(exportDir);

            var configurationProvider = new ConfigurationProvider(root);
            var layers = new LayersManagerService();
            analytics = new HostAnalyticsService();
            host = new ServiceContainer();
            host.AddService(configurationProvider);
            host.AddService(layers);
            host.AddService(analytics);
            local = new ServiceLocator();
            local.RegisterService<IConfigurationProvider>(() => configurationProvider);
            local.RegisterService<IDirectory>(() => new DirectoryWrap());

            configurationService = new ConfigurationService();
            // The staging area is read from the configuration's default and is not placed under
            // root, which is why TearDown deletes staging/Scan on its own.
            staging = configurationService.Configuration.MineralogyExportStagingArea;
            // Points exports at the folder just created; the invalid-location tests overwrite
            // this.
            configurationService.Configuration.MineralogyTileSetExportLocation = exportDir;
            local.RegisterService<IConfigurationService>(() => configurationService);
            var layerDataService = new AnalyticsLayerDataService(host, new NanominLayerDataHelper(configurationProvider));
            local.RegisterService<IAnalyticsLayerDataService>(() => layerDataService);

            // An acquired mineralogy layer: its data folder holds a measurement file and the stitched BSE pyramid.
            layer = layers.AddLayer(new TileLayer("Scan"));
            // RelativePathToBseChannelPyramid is joined onto dataDir; the first test checks this
            // by expecting dataDir/Stitched/CH0 in the database update.
            var layerData = layerDataService.CreateLayerData(layer);
            layerData.MineralogyProjectName = "Gold";
            layerData.RelativePathToBseChannelPyramid = Path.Combine("Stitched", "CH0");
            // dataDir is wherever the storage service maps this layer for this configuration
            // provider, and the files below are written there.
            dataDir = new AnalyticsDatasetStorageService().GetDataLocationForTileLayer(layer, configurationProvider);
            Directory.CreateDirectory(Path.Combine(dataDir, "Stitched", "CH0"));
            File.WriteAllText(Path.Combine(dataDir, "xray.db"), "db");
            File.WriteAllText(Path.Combine(dataDir, "Stitched", "CH0", "tile_0_0.tif"), "tile");

            // The stub provider returns this dataset for any layer, supplying the recipe name that
            // classification is triggered with.
            dataset = MockRepository.GenerateStub<IAnalyticsDataset>();
            dataset.Stub(d => d.NanominProcessingRecipe).Return("Recipe A");
            var provider = MockRepository.GenerateStub<IAnalyticsProvider>();
            provider.Stub(p => p.GetDataset((ILayer)layer, null)).IgnoreArguments().Return(dataset);
            analytics.SetAnalyticsProvider(provider);

            database = MockRepository.GenerateStub<INanominDatabaseService>();
            nanominApp = MockRepository.GenerateStub<INanominAppService>();
            dialogs = MockRepository.GenerateStub<IDialogService>();
            var positions = MockRepository.GenerateStub<IPositionsCalculator>();
            // Empty corner and fiducial position lists are returned for any input, so the process
            // factory needs no real stage data.
            positions.Stub(p => p.GetStitchedLayerCornerStagePositionsNoRotation(null)).IgnoreArguments().Return(new CornerStagePosition[0]);
            positions.Stub(p => p.GetFiducialPositionsNoRotation(null)).IgnoreArguments().Return(new FiducialPosition[0]);

            // A single directory action factory is shared by the exporter and the process factory.
            var directoryActionFactory = new DirectoryActionFactory();
            var exporter = new MineralogyDataExporter(new AnalyticsDatasetStorageService(), new DirectoryWrap(), configurationProvider,
                layerDataService, new Fei.Applications.NanoMineral.BasicTypes.MapsAcquisitionData.MapsMineralogyDataFileHandler(), directoryActionFactory);
            var processFactory = new MineralogyExportProcessFactory(nanominApp, database, new BseStitchedPyramidFinder(), positions, exporter, directoryActionFactory);
            exportService = new MineralogyTileSetExportService(new DirectoryWrap(), configurationService, new WriteAccessChecker());
            // The engine is the director's only engine, so every job queued here is served by it.
            engine = new MineralogyExportJobEngine(processFactory, configurationService, dialogs, exportService);
            director = new JobDirector(new List<IJobEngine> { engine });
        }

        [TearDown]
        public void TearDown()
        {
            // Disposes the export service and the engine, then removes root and any staging copy
            // left under the name Scan.
            exportService.Dispose();
            engine.Dispose();
            // Where skips folders that a test never created or already removed, because
            // Directory.Delete throws on a missing folder.
            foreach (var dir in new[] { root, Path.Combine(staging, "Scan") }.Where(Directory.Exists))
            {
                Directory.Delete(dir, true);
            }
        }

        /// <summary>
        /// Queues one export of the layer into project Gold with its stitched folder and runs the
        /// queue. The tests assert right after this returns, and the returned job lets them read
        /// its state and error message.
        /// </summary>
        private MineralogyExportJob QueueAndRun()
        {
            var job = new MineralogyExportJob(layer, new ImageLayer("Scan stitched"), Path.Combine(dataDir, "Stitched"), "Gold");
            director.QueueJob(job);
            director.RunQueuedJobs();
            return job;
        }

        [Test]
        public void RunningAnExportJob_CopiesTheLayerToTheProjectFolderAndTriggersClassification()
        {
            var completed = 0;
            // Counting Completed checks that it fires exactly once for one job.
            engine.Completed += (s, e) => completed++;

            var job = QueueAndRun();

            // The final folder is the export location, then the project name, then the layer name.
            var final = Path.Combine(exportDir, "Gold", "Scan");
            completed.Should().Be(1);
            job.JobState.Should().Be(JobState.Completed);
            // After finishing, the engine drops back to Pending for the next job, while its
            // progress stays at 1.0.
            engine.State.Should().Be(JobState.Pending);
            engine.Progress.Should().Be(1.0);
            File.Exists(Path.Combine(final, "Data", "xray.db")).Should().BeTrue();
            // The pyramid's CH0 content lands under Data/BsePyramid rather than under its original
            // Stitched/CH0 path.
            File.Exists(Path.Combine(final, "Data", "BsePyramid", "tile_0_0.tif")).Should().BeTrue();
            File.Exists(Path.Combine(final, "Scan.mmd")).Should().BeTrue();
            Directory.Exists(Path.Combine(staging, "Scan")).Should().BeFalse("the staging copy is cleaned up");
            // Exactly one database update is made; its second argument is the BSE pyramid path
            // built from dataDir and the relative path set in SetUp.
            database.GetArgumentsForCallsMadeOn(d => d.UpdateTileLayerEntryWithFinalResult(null, null, null, null))
                    .Single()[1].Should().Be(Path.Combine(dataDir, "Stitched", "CH0"));
            // Classification receives the final folder, the dataset's recipe and the layer name,
            // in that order.
            var triggered = nanominApp.GetArgumentsForCallsMadeOn(a => a.TriggerClassification(null, null, null)).Single();
            triggered.Should().Equal(final, "Recipe A", "Scan");
        }

        [Test]
        public void RunningAnExportJob_WhenTheNamesAreTaken_ExportsUnderNumberedNames()
        {
            // Occupying staging/Scan forces the staging copy to be named Scan (2).
            Directory.CreateDirectory(Path.Combine(staging, "Scan"));
            Directory.CreateDirectory(Path.Combine(exportDir, "Gold", "Scan (2)"));

            QueueAndRun();

            // The final name starts from the staging name "Scan (2)", which is taken there too.
            File.Exists(Path.Combine(exportDir, "Gold", "Scan (2) (2)", "Scan.mmd")).Should().BeTrue();
            // The numbered staging copy is removed too; the pre-made staging/Scan is left for
            // TearDown.
            Directory.Exists(Path.Combine(staging, "Scan (2)")).Should().BeFalse();
        }

        [Test]
        public void RunningAnExportJob_WithAnInvalidExportLocation_WarnsAndStopsWithoutExporting()
        {
            // Pointing the export location at a folder that does not exist makes it invalid before
            // anything is staged.
            configurationService.Configuration.MineralogyTileSetExportLocation = Path.Combine(root, "Missing");
            var stopped = 0;
            engine.Stopped += (s, e) => stopped++;

            var job = QueueAndRun();

            stopped.Should().Be(1);
            // The job is marked unstartable with an error naming the Data Export Location setting,
            // and the engine returns to Pending.
            job.CanBeStarted.Should().BeFalse();
            job.ErrorMessage.Should().Contain("Data Export Location");
            engine.State.Should().Be(JobState.Pending);
            // ShowMessage is matched on the Ok preset and the Warning icon, and its first argument
            // must be Invalid Export Location.
            dialogs.GetArgumentsForCallsMadeOn(d => d.ShowMessage(null, null, MessageDialog.ButtonPreset.Ok, MessageDialog.DialogIcon.Warning))
                   .Single()[0].Should().Be("Invalid Export Location");
            // No database update and no staging folder show that the job stopped before its first
            // step.
            database.GetArgumentsForCallsMadeOn(d => d.UpdateTileLayerEntryWithFinalResult(null, null, null, null)).Should().BeEmpty();
            Directory.Exists(Path.Combine(staging, "Scan")).Should().BeFalse();
        }

        [Test]
        public void ExportLocationBecomingInvalidAfterAnExport_MarksTheJobUnstartableAndLeavesTheEngineReady()
        {
            // The job first runs to completion with a valid location.
            var job = QueueAndRun();

            // Only the configuration changes and nothing is run again, yet the completed job
            // reacts to the new setting.
            configurationService.Configuration.MineralogyTileSetExportLocation = Path.Combine(root, "Missing");

            job.CanBeStarted.Should().BeFalse();
            job.ErrorMessage.Should().Contain("Data Export Location");
            engine.State.Should().Be(JobState.Pending);
        }

        [Test]
        public void StoppingARunningExport_EndsItAsStoppedBeforeAnythingIsCopied()
        {
            var stopped = 0;
            engine.Stopped += (s, e) => stopped++;
            // Stop arrives while the first step saves to the database.
            database.Stub(d => d.UpdateTileLayerEntryWithFinalResult(null, null, null, null)).IgnoreArguments().WhenCalled(i => engine.Stop());

            var job = QueueAndRun();

            // Stopped fires once, progress goes back to 0, and the job returns to Pending rather
            // than Completed.
            stopped.Should().Be(1);
            engine.Progress.Should().Be(0);
            job.JobState.Should().Be(JobState.Pending);
            // No Gold folder in the export location means the copy to the final area never
            // started.
            Directory.Exists(Path.Combine(exportDir, "Gold")).Should().BeFalse();
            nanominApp.GetArgumentsForCallsMadeOn(a => a.TriggerClassification(null, null, null)).Should().BeEmpty();
        }

        [Test]
        public void RunningAnExportJob_WithMissingLayerData_ReportsTheError()
        {
            // Deleting the data folder removes the measurement file. The pyramid gets its own
            // folder under root, so only the layer data is absent.
            Directory.Delete(dataDir, true);
            Directory.CreateDirectory(Path.Combine(root, "Pyramid", "CH0"));
            Exception error = null;
            engine.Error += (s, e) => error = e.Exception;

            // The job is built directly because QueueAndRun would point at the deleted Stitched
            // folder.
            var job = new MineralogyExportJob(layer, new ImageLayer("Scan stitched"), Path.Combine(root, "Pyramid"), "Gold");
            director.QueueJob(job);
            director.RunQueuedJobs();

            // The engine's Error event carries a DirectoryNotFoundException, and the job's message
            // names the layer.
            error.Should().BeOfType<DirectoryNotFoundException>();
            job.ErrorMessage.Should().Contain("Missing mineralogy data for tile layer: Scan");
            engine.State.Should().Be(JobState.Pending);
            Directory.Exists(Path.Combine(exportDir, "Gold")).Should().BeFalse();
            nanominApp.GetArgumentsForCallsMadeOn(a => a.TriggerClassification(null, null, null)).Should().BeEmpty();
        }

        [Test]
        public void StartAndStop_RefuseAForeignJobAndAnIdleEngine()
        {
            // A plain IJob stub is not a MineralogyExportJob, so the engine neither serves it nor
            // starts it. Calling Stop with nothing running throws as well.
            engine.CanServeJob(MockRepository.GenerateStub<IJob>()).Should().BeFalse();
            Assert.Throws<InvalidOperationException>(() => engine.Start(MockRepository.GenerateStub<IJob>()));
            Assert.Throws<InvalidOperationException>(() => engine.Stop());
        }

        [Test]
        public void CopyStep_RetriesFailedCopiesAndGivesUpAfterMaxAttempts()
        {
            // Null image layer, path and project are enough here, because the factory and both
            // paths are given to the step directly.
            var job = new MineralogyExportJob(layer, null, null, null);
            var factory = MockRepository.GenerateStub<IDirectoryActionFactory>();
            var failing = MockRepository.GenerateStub<IDirectoryAction>();
            // Every call to Start on this action throws an IOException.
            failing.Stub(a => a.Start()).WhenCalled(i => { throw new IOException("network gone"); });
            var working = MockRepository.GenerateStub<IDirectoryAction>();
            var calls = 0;
            // Each copier request increments calls, and the failing action is returned while the
            // new count is below 3. So counts 1 and 2 fail and count 3 gets the working action.
            // Return(null) only satisfies Rhino; WhenCalled overrides the returned value.
            factory.Stub(f => f.CreateDirectoryCopier(null, null, CancellationToken.None, null)).IgnoreArguments()
                   .WhenCalled(i => i.ReturnValue = ++calls < 3 ? failing : working).Return(null);

            var step = new CopyDataFromStagingAreaToFinalAreaStep(job, CancellationToken.None, factory, "from", "to");
            step.RunStep();
            // With the default limit the step made three attempts and completed, so that limit is
            // at least three.
            calls.Should().Be(3);
            step.StepProgress.Should().Be(1.0);

            // Starting at -100 keeps ++calls below 3 on every attempt, so each copier fails. Four
            // attempts take calls from -99 to -96.
            calls = -100;
            step = new CopyDataFromStagingAreaToFinalAreaStep(job, CancellationToken.None, factory, "from", "to") { MaxRetryAttempts = 4 };
            // Assert.Throws needs the exact type Exception here, with an IOException as the inner
            // exception.
            var thrown = Assert.Throws<Exception>(() => step.RunStep());
            thrown.InnerException.Should().BeOfType<IOException>();
            calls.Should().Be(-96);

            // A token cancelled before RunStep ends the step with OperationCanceledException
            // before any copier is requested.
            var cancelled = new CancellationTokenSource();
            cancelled.Cancel();
            calls = 0;
            step = new CopyDataFromStagingAreaToFinalAreaStep(job, cancelled.Token, factory, "from", "to");
            Assert.Throws<OperationCanceledException>(() => step.RunStep());
            calls.Should().Be(0, "a stop is not retried");
        }

        [Test]
        public void ClassificationStep_WithoutARecipe_TriggersNothing()
        {
            // Replacing the analytics provider makes the step see a dataset whose recipe is the
            // empty string.
            var job = new MineralogyExportJob(layer, null, null, null);
            var noRecipe = MockRepository.GenerateStub<IAnalyticsDataset>();
            noRecipe.Stub(d => d.NanominProcessingRecipe).Return(string.Empty);
            var provider = MockRepository.GenerateStub<IAnalyticsProvider>();
            provider.Stub(p => p.GetDataset((ILayer)layer, null)).IgnoreArguments().Return(noRecipe);
            analytics.SetAnalyticsProvider(provider);

            var step = new TriggerClassificationStep(job, CancellationToken.None, nanominApp, "final");
            step.RunStep();

            nanominApp.GetArgumentsForCallsMadeOn(a => a.TriggerClassification(null, null, null)).Should().BeEmpty();
            // Skipping classification still counts the step as fully done.
            step.StepProgress.Should().Be(1.0);
        }
    }
}
