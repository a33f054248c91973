/*
 * Runs the BSE calibration workflow step view model against real calibration, file and positioning
 * services, a StandInMicroscope and a fresh temporary folder used as app data. SetUp points both
 * service locators at new containers, registers the services the view model resolves, and binds
 * the view model to the only step of a new workflow. Every test calls StartWorkflow first, because
 * that is when the view model gets its standards. TearDown clears the static location providers
 * and deletes the folder, so no registration or file carries over to the next test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Fei.Applications.NanoMineral.BasicTypes.Models;
using Fei.Applications.NanoMineral.Database;
using FluentAssertions;
using Fei.Applications.Perseus.Base.Types;
using Maps.Analytics.Plugin.Common;
using Maps.Analytics.Plugin.Common.DataContractSerializer;
using Maps.Analytics.Plugin.Services;
using Maps.Analytics.Plugin.Services.BseCalibrationService;
using Maps.Analytics.Plugin.Services.BseStandardPositioningService;
using Maps.Analytics.Plugin.Services.MreDatabaseService;
using Maps.Analytics.Plugin.Services.NanominAppService;
using Maps.Common.Services;
using Maps.Plugins.Interfaces;
using Maps.Plugins.Interfaces.Services.AnalyticsService;
using Maps.Plugins.Interfaces.Services.DialogService;
using Maps.Plugins.Interfaces.Workflow;
using Maps.Plugins.Services.AnalyticsService;
using Maps.Plugins.Services.Host;
using Maps.Plugins.Services.ServiceLocator;
using Maps.Stubs.Devices;
using NUnit.Framework;
using Rhino.Mocks;
using SystemWrapper.IO;

namespace Maps.Analytics.Plugin.Controls.Workflow
{
    /// <summary>
    /// The BSE calibration workflow as AnalyticsPlugin joins it: the real calibration,
    /// positioning and file services over a stand-in microscope and a temporary app-data folder.
    /// </summary>
    [TestFixture]
    public class BseCalibrationWorkflowStepViewModelTests
    {
        /// <summary>
        /// Per-test temporary folder that is the root for both the configuration provider and the
        /// microscope; the tests look for calibration files under root/Maps/BSE Calibration Data.
        /// </summary>
        private string root;
        private StandInMicroscope microscope;
        private IAnalyticsConsumerImagingSettings imagingSettings;
        /// <summary>
        /// Kept as the concrete type so tests can count CalibrationCreated events and read back the
        /// calibration saved for the given imaging settings.
        /// </summary>
        private BseCalibrationService calibrationService;
        /// <summary>
        /// Kept so a test can add another consumer under the microscope's plugin id; the GrabBse
        /// test expects that consumer's imaging settings to be the ones read afterwards.
        /// </summary>
        private HostAnalyticsService analyticsService;
        private BseCalibrationWorkflow workflow;
        private BseCalibrationWorkflowStepViewModel viewModel;

        [SetUp]
        public void SetUp()
        {
            // The "N" format gives 32 hex digits with no hyphens, so each run gets its own folder
            // name.
            root = Path.Combine(Path.GetTempPath(), "bsecal-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(root);
            var locator = new ServiceLocator();
            // The closures capture this test's new locator and container, so registrations from
            // one test are never resolved in another.
            AnalyticsServices.SetLocationProvider(() => locator);
            var container = new Maps.Common.Services.ServiceContainer.ServiceContainer();
            MapsServices.SetLocationProvider(() => container);

            microscope = new StandInMicroscope(Guid.NewGuid(), root);
            imagingSettings = MockRepository.GenerateStub<IAnalyticsConsumerImagingSettings>();
            // With IgnoreArguments, AreEqual returns true for any settings, so the calibration
            // made here always matches the current settings; the GrabBse test swaps in settings
            // that compare unequal.
            imagingSettings.Stub(s => s.AreEqual(null)).IgnoreArguments().Return(true);
            var consumer = MockRepository.GenerateStub<IAnalyticsConsumer>();
            consumer.Stub(c => c.GetCurrentImagingSettings()).Return(imagingSettings);
            analyticsService = new HostAnalyticsService();
            analyticsService.AddAnalyticsConsumer(microscope.PluginGuid, consumer);

            var nanominAppService = MockRepository.GenerateStub<INanominAppService>();
            nanominAppService.Stub(n => n.IsNanominInstalled).Return(true);
            var context = MockRepository.GenerateStub<IXRayDbContext>();
            // The order of these three references is the order the tests expect for the standards'
            // names and for chosen indices 1, 2 and 3.
            context.Stub(c => c.BseCalibrationList).Return(new List<BseCalibrationReference>
            {
                new BseCalibrationReference("Chromium", "Cr", 16),
                new BseCalibrationReference("Copper", "Cu", 20),
                new BseCalibrationReference("Alloy", "Al101", 100)
            });
            var mreDatabaseService = MockRepository.GenerateStub<IMreDatabaseService>();
            mreDatabaseService.Stub(m => m.GetMreDatabaseContext()).Return(context);

            // Built as AnalyticsPlugin.SetupBseCalibrationService does.
            var configProvider = new ConfigurationProvider(root);
            var fileHandler = new BseCalibrationFileHandler(new PathWrap(), new FileWrap(), new DirectoryWrap(),
                new BseCalibrationFileSettings(configProvider, new PathWrap()), new DataContractSerializerWrapperFactory(),
                microscope, analyticsService, new BseStandardLocationsFactory());
            // Uses the same file handler that is registered below, so calibrations saved by the
            // service and files read through the handler share the temporary root.
            calibrationService = new BseCalibrationService(microscope, new FileWrap(), fileHandler, analyticsService, nanominAppService, new BseCalibrationFactory());
            AnalyticsServices.Register<IMicroscopeManager>(() => microscope);
            AnalyticsServices.Register<IDialogService>(() => new DialogService());
            AnalyticsServices.Register<INanominAppService>(() => nanominAppService);
            AnalyticsServices.Register<IMreDatabaseService>(() => mreDatabaseService);
            AnalyticsServices.Register<IBseCalibrationService>(() => calibrationService);
            AnalyticsServices.Register<IBseStandardPositioningService>(() => new BseStandardPositioningService());
            AnalyticsServices.Register<IBseCalibrationFileHandler>(() => fileHandler);

            // Built as AnalyticsPlugin.SetupBseCalibrationWorkflow does.
            workflow = new BseCalibrationWorkflow();
            // A workflow with a single step; the view model wraps that step, and StartWorkflow
            // fills it.
            var step = new BseCalibrationWorkflowStep();
            workflow.Steps = new List<IWorkflowStep> { step };
            viewModel = new BseCalibrationWorkflowStepViewModel(step);
        }

        [TearDown]
        public void TearDown()
        {
            // Clearing the providers keeps services from this fixture out of fixtures that run
            // later.
            AnalyticsServices.SetLocationProvider(null);
            MapsServices.SetLocationProvider(null);
            Directory.Delete(root, true);
        }

        [Test]
        public void StartWorkflow_NoSavedCalibration_CreatesOneWithThreeStandardsChosen()
        {
            workflow.StartWorkflow();

            // No calibration has been saved yet, so a new one lists every standard from the
            // database context, in that order.
            viewModel.CalibrationStandardVMs.Select(s => s.StandardName).Should().Equal("Chromium", "Copper", "Alloy");
            viewModel.Use3Standards.Should().BeTrue();
            new[] { viewModel.CalibrationStandard1, viewModel.CalibrationStandard2, viewModel.CalibrationStandard3 }
                .Should().Equal(viewModel.CalibrationStandardVMs);
            viewModel.CalibrationStandardVMs.Should().OnlyContain(s => s.IsSelected);
            // No standard has a position yet, so measuring all of them is not offered.
            viewModel.UpdateAllStandardsCommand.CanExecute(null).Should().BeFalse();
        }

        [Test]
        public void StandardPosition_SavedThenDrivenTo_StageReturnsAndPositionIsKeptOnDisk()
        {
            workflow.StartWorkflow();
            var copper = viewModel.CalibrationStandard2;
            // The standard has no stored location yet, so driving to it is disabled.
            copper.DriveToLocationCommand.CanExecute(null).Should().BeFalse();

            // Saves the stage at (0.001, 0.002) m, moves away to (0.005, 0.005) m, then drives
            // back; waiting on LastRun lets the async drive finish before the position is checked.
            microscope.MoveTo(this, new Position(0.001, 0.002, null, null));
            copper.SetStageLocationCommand.Execute(null);
            microscope.MoveTo(this, new Position(0.005, 0.005, null, null));
            copper.DriveToLocationCommand.Execute(null);
            ((Maps.Plugins.ViewModels.MapsAsyncCommand)copper.DriveToLocationCommand).LastRun.Wait();

            microscope.CurrentStagePosition.X.Value.Meters.Should().BeApproximately(0.001, 1e-12);
            microscope.CurrentStagePosition.Y.Value.Meters.Should().BeApproximately(0.002, 1e-12);
            // Saving a location writes StandardLocations.xml under the temporary root.
            File.Exists(Path.Combine(root, "Maps", "BSE Calibration Data", "StandardLocations.xml")).Should().BeTrue();
            // Driving to a name with no stored location throws InvalidOperationException.
            Action driveToUnknown = () => AnalyticsServices.Get<IBseStandardPositioningService>().DriveToStandard("Unknown");
            driveToUnknown.Should().Throw<InvalidOperationException>();
        }

        [Test]
        public void UpdateAllStandards_ReadingsInOrder_MeasuresEachStandardAndSavesCalibration()
        {
            workflow.StartWorkflow();
            var saved = 0;
            calibrationService.CalibrationCreated += (s, e) => saved++;
            // Every location is saved at the same stage position, which is why all readings below
            // are expected to be equal.
            foreach (var standard in viewModel.CalibrationStandardVMs)
            {
                standard.SetStageLocationCommand.Execute(null);
            }

            // Every standard now has a position, so measuring all of them is enabled.
            viewModel.UpdateAllStandardsCommand.CanExecute(null).Should().BeTrue();
            viewModel.UpdateAllStandardsCommand.Execute(null);
            ((Maps.Plugins.ViewModels.MapsAsyncCommand)viewModel.UpdateAllStandardsCommand).LastRun.Wait();

            // All standards were read at the same place, so they read the same mean grey level,
            // which a grey background with bright particles puts above the background's 38.
            viewModel.CalibrationStandardVMs.Select(s => s.BseValue).Distinct().Should().HaveCount(1);
            viewModel.CalibrationStandard1.BseValue.Should().BeGreaterThan(38);
            saved.Should().Be(1);
            viewModel.ShowCalibrationWasSaved.Should().BeTrue();
            viewModel.ShowCalibrationErrors.Should().BeFalse();
            viewModel.CalibrationStandardVMs.Should().OnlyContain(s => !s.BseValueIsNew);
            var calibration = calibrationService.GetCalibrationForImageSettings(imagingSettings);
            // The three standards are kept in their listed order as chosen indices 1, 2 and 3.
            calibration.Standards.Select(s => s.ChosenIndex).Should().Equal(1, 2, 3);
            calibration.Standards.Should().OnlyContain(s => s.MeasuredBse == viewModel.CalibrationStandard1.BseValue);
            // A single save creates exactly one folder under Calibrations.
            Directory.GetDirectories(Path.Combine(root, "Maps", "BSE Calibration Data", "Calibrations")).Should().HaveCount(1);

            // Two standards measured: the saved calibration keeps that choice for the next start.
            viewModel.ToggleUseOf3StandardsCommand.Execute(null);
            // With only two standards in use, a second measurement saves again, so the count
            // becomes 2, and starting the workflow again reads that two-standard choice back.
            viewModel.UpdateAllStandardsCommand.Execute(null);
            ((Maps.Plugins.ViewModels.MapsAsyncCommand)viewModel.UpdateAllStandardsCommand).LastRun.Wait();
            saved.Should().Be(2);
            workflow.StartWorkflow();
            viewModel.Use3Standards.Should().BeFalse();
        }

        [Test]
        public void GrabBse_ImagingSettingsChangedSinceCalibration_MarksStandardInvalidAndDoesNotSave()
        {
            workflow.StartWorkflow();
            var saved = 0;
            calibrationService.CalibrationCreated += (s, e) => saved++;
            // Only standards 1 and 2 are used, so measuring those two covers the whole set.
            viewModel.Use3Standards = false;
            var otherSettings = MockRepository.GenerateStub<IAnalyticsConsumerImagingSettings>();
            otherSettings.Stub(s => s.AreEqual(null)).IgnoreArguments().Return(false);
            var consumer = MockRepository.GenerateStub<IAnalyticsConsumer>();
            consumer.Stub(c => c.GetCurrentImagingSettings()).Return(otherSettings);
            // From here on the current settings compare unequal to those the calibration was made
            // under, so grabs read under the changed settings.
            analyticsService.AddAnalyticsConsumer(microscope.PluginGuid, consumer);
            foreach (var standard in new[] { viewModel.CalibrationStandard1, viewModel.CalibrationStandard2 })
            {
                standard.SetStageLocationCommand.Execute(null);
                standard.GrabBse();
            }

            // Standard 2 is flagged invalid, the errors are shown, and no CalibrationCreated event
            // is raised.
            viewModel.CalibrationStandard2.IsInvalid.Should().BeTrue();
            viewModel.ShowCalibrationErrors.Should().BeTrue();
            saved.Should().Be(0);
        }
    }
}
