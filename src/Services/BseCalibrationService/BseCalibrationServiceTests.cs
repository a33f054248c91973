/*
 * Unit tests for BseCalibrationService, which is built from Rhino Mocks stubs of its six
 * collaborators and checked with FluentAssertions and NUnit. SetUp wires a shared chain: the
 * analytics service returns a consumer stub, and that stub returns one current imaging-settings
 * stub. Most tests stub the file handler's GetExistingCalibrations and then check how the service
 * uses it. They check that calibrations load from it once and are cached, that saving adds to that
 * list, that an older copy is deleted before a save, and that settings are matched through
 * AreEqual.
 */
using System;
using System.Collections.Generic;
using System.IO;
using FluentAssertions;
using Maps.Analytics.Plugin.Common;
using Maps.Analytics.Plugin.Services.NanominAppService;
using Maps.Plugins.Interfaces;
using Maps.Plugins.Interfaces.Services.AnalyticsService;
using NUnit.Framework;
using Rhino.Mocks;
using SystemInterface.IO;

namespace Maps.Analytics.Plugin.Services.BseCalibrationService
{
    /// <summary>
    /// Each test builds its own service through CreateServiceUnderTest, so calibrations cached by
    /// one test never reach the next one.
    /// </summary>
    [TestFixture]
    public class BseCalibrationServiceTests : TestSetupBase
    {
        /// <summary>
        /// Each collaborator is kept as a field so a test can add stubs to it after SetUp and
        /// before it builds the service.
        /// </summary>
        private IMicroscopeManager microscopeManagerStub;
        private IFile fileWrapStub;
        private IBseCalibrationFileHandler bseCalibrationFileHandlerStub;
        private IAnalyticsService analyticsServiceStub;
        private INanominAppService nanominAppServiceStub;
        private IBseCalibrationFactory bseCalibrationFactoryStub;
        private IAnalyticsConsumer analyticsConsumerStub;
        /// <summary>
        /// This is the settings object the consumer stub reports as current. CreateCalibration adds
        /// AreEqual stubs to it, so these accumulate within a single test.
        /// </summary>
        private IAnalyticsConsumerImagingSettings currentImageSettingsStub;

        private string ReducedAreaImageTestfile => Path.Combine(TestContext.CurrentContext.TestDirectory, @"Services\BseCalibrationService\TestImages\reducedAreaShade.tif");

        [SetUp]
        public override void SetUp()
        {
            // The base setup runs before the stubs are created, and the base teardown likewise
            // runs first in TearDown.
            base.SetUp();
            microscopeManagerStub = MockRepository.GenerateStub<IMicroscopeManager>();
            fileWrapStub = MockRepository.GenerateStub<IFile>();
            bseCalibrationFileHandlerStub = MockRepository.GenerateStub<IBseCalibrationFileHandler>();
            analyticsServiceStub = MockRepository.GenerateStub<IAnalyticsService>();
            nanominAppServiceStub = MockRepository.GenerateStub<INanominAppService>();
            bseCalibrationFactoryStub = MockRepository.GenerateStub<IBseCalibrationFactory>();
            analyticsConsumerStub = MockRepository.GenerateStub<IAnalyticsConsumer>();
            currentImageSettingsStub = MockRepository.GenerateStub<IAnalyticsConsumerImagingSettings>();

            // The consumer stub always hands back this one settings stub, so comparisons against
            // the current settings reach the stubs that CreateCalibration adds.
            analyticsConsumerStub.Stub(a => a.GetCurrentImagingSettings()).Return(currentImageSettingsStub);
            // IgnoreArguments lets any Guid return the same consumer. The Guid.Empty in the
            // expression is only there to record the call.
            analyticsServiceStub.Stub(a => a.GetAnalyticsConsumer(Guid.Empty)).IgnoreArguments().Return(analyticsConsumerStub);
        }

        [TearDown]
        public override void TearDown()
        {
            base.TearDown();
            // SetUp reassigns every field before each test. Nulling them here just drops
            // references to the previous test's stubs.
            microscopeManagerStub = null;
            fileWrapStub = null;
            bseCalibrationFileHandlerStub = null;
            analyticsServiceStub = null;
            nanominAppServiceStub = null;
            bseCalibrationFactoryStub = null;
            analyticsConsumerStub = null;
            currentImageSettingsStub = null;
        }

        private IBseCalibrationService CreateServiceUnderTest()
        {
            // The arguments follow the constructor's parameter order, so a change to that
            // constructor means changing this one call.
            return new BseCalibrationService(microscopeManagerStub, fileWrapStub, bseCalibrationFileHandlerStub, analyticsServiceStub, nanominAppServiceStub, bseCalibrationFactoryStub);
        }

        /// <summary>
        /// Builds a calibration with an empty Standards list. Its settings stub answers AreEqual
        /// against currentImageSettingsStub with the given flag, and the reverse stub is also set.
        /// With true, both directions report equal, so the comparison matches whichever side the
        /// service calls AreEqual on.
        /// </summary>
        private BseCalibration CreateCalibration(bool matchesCurrentImageSettings)
        {
            var calibration = new BseCalibration();
            calibration.Standards = new List<BseCalibrationStandard>();
            var nonMatchingImageSettings = MockRepository.GenerateStub<IAnalyticsConsumerImagingSettings>();
            nonMatchingImageSettings.Stub(s => s.AreEqual(currentImageSettingsStub)).Return(matchesCurrentImageSettings);
            currentImageSettingsStub.Stub(s => s.AreEqual(nonMatchingImageSettings)).Return(matchesCurrentImageSettings);
            calibration.ImagingSettings = nonMatchingImageSettings;
            return calibration;
        }

        [Test]
        public void CalibratingAnImageWithNoChosenStandardReturnsAnUnchangedCopy()
        {
            // The calibration has one default BseStandard, which the test name treats as no
            // standard having been chosen. The expectation is only that a new Bitmap is returned
            // and not the input instance.
            var calibration = new BseCalibration(new List<BseStandard> { new BseStandard() });
            // The 2x2 8bpp indexed bitmap sits inside a using block so it is disposed even if the
            // assertion fails.
            using (var image = new System.Drawing.Bitmap(2, 2, System.Drawing.Imaging.PixelFormat.Format8bppIndexed))
            {
                ((BseCalibrationService)CreateServiceUnderTest()).CalibrateImage(calibration, image).Should().NotBeSameAs(image);
            }
        }

        [Test]
        public void SavingCalibrationForwardsActionToFileHandler()
        {
            var service = CreateServiceUnderTest();

            // SaveCalibration is given an empty existing list, so this save is treated as a new
            // calibration.
            bseCalibrationFileHandlerStub.Stub(f => f.GetExistingCalibrations()).Return(new List<BseCalibration>());

            var calibrationToSave = new BseCalibration();
            bool saveActionRequestedOnBseCalibrationFileHandler = false;
            // The stub matches only on this exact calibration instance. The flag flips only if the
            // service forwards the same object it was given.
            bseCalibrationFileHandlerStub.Stub(f => f.SaveCalibration(calibrationToSave)).WhenCalled(p => { saveActionRequestedOnBseCalibrationFileHandler = true; });
            service.SaveCalibration(calibrationToSave);
            saveActionRequestedOnBseCalibrationFileHandler.Should().BeTrue();
        }

        [Test]
        public void SavingCalibrationRaisesCalibrationSavedEvent()
        {
            var service = CreateServiceUnderTest();

            var calibration = CreateCalibration(true);
            bseCalibrationFileHandlerStub.Stub(f => f.GetExistingCalibrations()).Return(new List<BseCalibration>());

            bool calibrationSavedEventRaised = false;
            // The handler is removed again before the assertion, so the flag reflects only the
            // SaveCalibration call.
            EventHandler calibrationCreatedHandler = (sender, args) => { calibrationSavedEventRaised = true; };
            service.CalibrationCreated += calibrationCreatedHandler;
            service.SaveCalibration(calibration);
            service.CalibrationCreated -= calibrationCreatedHandler;
            calibrationSavedEventRaised.Should().BeTrue();
        }

        [Test]
        public void SavingANullCalibrationShouldThrow()
        {
            var serviceUnderTest = CreateServiceUnderTest();

            // The test expects the service to reject a null calibration with
            // ArgumentNullException.
            Assert.Throws<ArgumentNullException>(() => serviceUnderTest.SaveCalibration(null), "Expected argument exception when trying to save a null calibration");
        }

        [Test]
        public void SavingCalibrationAddsItToCachedCollection()
        {
            var serviceUnderTest = CreateServiceUnderTest();

            var existingCalibrations = new List<BseCalibration>();
            // The test holds on to this list instance. The later count check only works if the
            // service adds to the list the file handler returned, not to a copy.
            bseCalibrationFileHandlerStub.Stub(f => f.GetExistingCalibrations()).Return(existingCalibrations);

            var calibration = CreateCalibration(true);

            serviceUnderTest.SaveCalibration(calibration);

            // The list starts with 0 items and one save is made, so the count after saving is
            // expected to be 1.
            var count = existingCalibrations.Count;
            count.Should().Be(1);
        }

        [Test]
        public void GettingCalibrationReadsFromDiskForTheFirstRequest()
        {
            var service = CreateServiceUnderTest();

            bool calibrationReadFromDisk = false;
            var calibrations = new List<BseCalibration>();
            // WhenCalled records the read before returning the empty list. Any call to
            // GetExistingCalibrations counts as a disk read.
            bseCalibrationFileHandlerStub.Stub(f => f.GetExistingCalibrations()).WhenCalled(p => { calibrationReadFromDisk = true; }).Return(calibrations);
            bseCalibrationFactoryStub.Stub(f => f.Create()).Return(new BseCalibration());

            service.GetCalibrationForImageSettings(MockRepository.GenerateStub<IAnalyticsConsumerImagingSettings>());
            calibrationReadFromDisk.Should().BeTrue();
        }

        [Test]
        public void GettingCalibrationReadsFromCacheOnSecondRequest()
        {
            var service = CreateServiceUnderTest();

            int numberOfTimesCalibrationLoadedFromDisk = 0;
            var calibrations = new List<BseCalibration>();
            bseCalibrationFileHandlerStub.Stub(f => f.GetExistingCalibrations()).WhenCalled(p => { numberOfTimesCalibrationLoadedFromDisk++; }).Return(calibrations);
            bseCalibrationFactoryStub.Stub(f => f.Create()).Return(new BseCalibration());

            // Two separate settings stubs are used, and neither matches anything. The second
            // lookup must still reuse the cache, so 1 read is expected, not 2.
            service.GetCalibrationForImageSettings(MockRepository.GenerateStub<IAnalyticsConsumerImagingSettings>());
            service.GetCalibrationForImageSettings(MockRepository.GenerateStub<IAnalyticsConsumerImagingSettings>());

            numberOfTimesCalibrationLoadedFromDisk.Should().Be(1);
        }

        [Test]
        public void NewlyCreatedCalibrationHasMatchingImageSettings()
        {
            var service = CreateServiceUnderTest();
            bool newCalibrationCreated = false;

            var imageSettingsUsedForCreatingCalibration = MockRepository.GenerateStub<IAnalyticsConsumerImagingSettings>();
            // The factory produces a blank BseCalibration, and the service is expected to attach
            // the given settings to it. The equality check on ImagingSettings is made against this
            // exact stub.
            bseCalibrationFactoryStub.Stub(f => f.Create()).WhenCalled(p => { newCalibrationCreated = true; }).Return(new BseCalibration());

            var calibration = service.CreateCalibrationForImageSettings(imageSettingsUsedForCreatingCalibration);

            newCalibrationCreated.Should().BeTrue();
            calibration.ImagingSettings.Should().Be(imageSettingsUsedForCreatingCalibration);
        }

        [Test]
        public void NullIsReturnedWhenCalibrationDoesntExistForImageSettings()
        {
            var serviceUnderTest = CreateServiceUnderTest();
            var calibrations = new List<BseCalibration>();
            // No factory stub is set here, and with an empty cache the lookup is expected to
            // return null rather than create a calibration.
            bseCalibrationFileHandlerStub.Stub(f => f.GetExistingCalibrations()).Return(calibrations);

            var existingCalibrationImageSettings = MockRepository.GenerateStub<IAnalyticsConsumerImagingSettings>();

            var result = serviceUnderTest.GetCalibrationForImageSettings(existingCalibrationImageSettings);
            result.Should().BeNull();
        }

        [Test]
        public void ReadsFromDiskOnFirstAttemptToGetCalibration()
        {
            var serviceUnderTest = CreateServiceUnderTest();

            bool readFromFile = false;
            bseCalibrationFileHandlerStub.Stub(f => f.GetExistingCalibrations()).WhenCalled(p => { readFromFile = true; }).Return(new List<BseCalibration>());

            var existingCalibrationImageSettings = MockRepository.GenerateStub<IAnalyticsConsumerImagingSettings>();

            serviceUnderTest.GetCalibrationForImageSettings(existingCalibrationImageSettings);
            readFromFile.Should().BeTrue();
        }

        [Test]
        public void OnlyReadsCalibrationsFromDiskOnce()
        {
            var serviceUnderTest = CreateServiceUnderTest();

            int diskReads = 0;
            // The same settings object is used for both lookups. The counter shows that the second
            // lookup does not go back to the file handler.
            bseCalibrationFileHandlerStub.Stub(f => f.GetExistingCalibrations()).WhenCalled(p => { diskReads++; }).Return(new List<BseCalibration>());

            var existingCalibrationImageSettings = MockRepository.GenerateStub<IAnalyticsConsumerImagingSettings>();

            serviceUnderTest.GetCalibrationForImageSettings(existingCalibrationImageSettings);
            serviceUnderTest.GetCalibrationForImageSettings(existingCalibrationImageSettings);

            diskReads.Should().Be(1, "Should only read calibration files once to create it");
        }

        [Test]
        public void ReturnsExistingCalibrationForImageSettings()
        {
            var serviceUnderTest = CreateServiceUnderTest();
            
            // scenario; existing calibration with some imaging settings (parameters), another thing tries to get a calib with different settings,
            // but the settings match
            BseCalibration existingCalibration = CreateCalibration(true);
            // This replaces the settings stub that CreateCalibration attached, so matching here
            // depends only on the AreEqual stubs below.
            IAnalyticsConsumerImagingSettings existingCalibrationImageSettings = MockRepository.GenerateStub<IAnalyticsConsumerImagingSettings>();
            existingCalibration.ImagingSettings = existingCalibrationImageSettings;

            var imageSettingsUsed = MockRepository.GenerateStub<IAnalyticsConsumerImagingSettings>();
            // AreEqual is stubbed in both directions. The test therefore passes whichever object
            // the service calls it on.
            imageSettingsUsed.Stub(i => i.AreEqual(existingCalibrationImageSettings)).Return(true);
            existingCalibrationImageSettings.Stub(i => i.AreEqual(imageSettingsUsed)).Return(true);
            // The cache is seeded with the one calibration, so the lookup must find it and return
            // that same instance.
            bseCalibrationFileHandlerStub.Stub(f => f.GetExistingCalibrations()).Return(new List<BseCalibration> { existingCalibration });

            var result = serviceUnderTest.GetCalibrationForImageSettings(imageSettingsUsed);

            result.Should().NotBeNull();
            result.Should().Be(existingCalibration);
        }

        [Test]
        public void SavingExistingCalibrationDeletesOlderVersionFromDiskBeforeSavingNewVersion()
        {
            var serviceUnderTest = CreateServiceUnderTest();

            var existingCalibration = CreateCalibration(true);
            var existingCalibrations = new List<BseCalibration> { existingCalibration };
            // The calibration being saved is already in the cached list, so the service is
            // expected to treat the save as replacing an existing entry.
            bseCalibrationFileHandlerStub.Stub(f => f.GetExistingCalibrations()).Return(existingCalibrations);

            string deleteAction = "delete";
            string saveAction = "save";
            var actions = new List<string>();
            // IgnoreArguments makes any delete or save call record its action, whatever
            // calibration is passed.
            bseCalibrationFileHandlerStub.Stub(f => f.DeleteCalibrationFromDisk(null)).IgnoreArguments().WhenCalled(p => actions.Add(deleteAction));
            bseCalibrationFileHandlerStub.Stub(f => f.SaveCalibration(null)).IgnoreArguments().WhenCalled(p => actions.Add(saveAction));

            serviceUnderTest.SaveCalibration(existingCalibration);

            // The expected trace is exactly two entries, one delete and one save, with no repeats.
            bool allActionsPresent = actions.Count == 2 && actions.Contains(deleteAction) && actions.Contains(saveAction);
            allActionsPresent.Should().BeTrue("Should only save and delete calibration file once");
            // The first recorded action must be the delete, which puts the delete ahead of the
            // save.
            bool savedOldFileBeforeDeletion = actions[0] == deleteAction;
            savedOldFileBeforeDeletion.Should().BeTrue("Should delete old calibration before saving in place of it");
        }

        [Test]
        public void SavingNewCalibrationShouldNotRequestDeletingAnyCalibration()
        {
            var serviceUnderTest = CreateServiceUnderTest();
            
            var calibration = CreateCalibration(true);
            var existingCalibrations = new List<BseCalibration>();
            // With an empty cached list there is no earlier copy to match, so no delete call is
            // expected.
            bseCalibrationFileHandlerStub.Stub(f => f.GetExistingCalibrations()).Return(existingCalibrations);
            bool deleteRequested = false;
            bseCalibrationFileHandlerStub.Stub(f => f.DeleteCalibrationFromDisk(null)).IgnoreArguments().WhenCalled(p => deleteRequested = true);

            serviceUnderTest.SaveCalibration(calibration);
            deleteRequested.Should().BeFalse("There are no existing calibrations to delete so it shouldn't request deleting any files");
        }
    }
}
