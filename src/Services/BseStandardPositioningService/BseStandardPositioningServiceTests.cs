/*
 * NUnit tests for BseStandardPositioningService that use Rhino Mocks stubs in place of its
 * services. The fixture constructor registers a service locator with AnalyticsServices, and SetUp
 * builds a fresh locator stub for each test. That stub hands out a microscope manager and a
 * calibration file handler, and the handler loads a shared location list that starts empty. Tests
 * fill that list and check three things: saving an unlisted standard throws, driving to a listed
 * standard with no saved position throws, and saving a listed standard writes the list and raises
 * StagePositionSaved.
 */
using FluentAssertions;
using Fei.Applications.Perseus.Base.Types;
using Maps.Analytics.Plugin.Common;
using Maps.Analytics.Plugin.Services.BseStandardPositioningService;
using Maps.Plugins.Interfaces;
using Maps.Plugins.Interfaces.Services.ServiceLocator;
using NUnit.Framework;
using Rhino.Mocks;
using System;
using System.Collections.Generic;

namespace Maps.Analytics.Plugin.Services.BseStandardPositioningService
{
    [TestFixture]
    public class BseStandardPositioningServiceTests
    {
         private IPluginsServiceLocator analyticsServiceLocator;
         private IMicroscopeManager microscopeManager;
         private IBseCalibrationFileHandler bseCalibrationFileHandler;
        private BseStandardLocations locations;

        public BseStandardPositioningServiceTests()
        {
            // The lambda reads the field each time it is invoked, so it returns whichever stub the
            // latest SetUp assigned, not the null present at construction.
            AnalyticsServices.SetLocationProvider(() => analyticsServiceLocator);
        }

        [SetUp]
        public void SetUp()
        {
            microscopeManager = MockRepository.GenerateStub<IMicroscopeManager>();
            bseCalibrationFileHandler = MockRepository.GenerateStub<IBseCalibrationFileHandler>();
            locations = new BseStandardLocations()
            {
                StandardLocations = new List<BseStandardLocation>()
            };
            // Loading returns this same instance, so locations a test adds to StandardLocations
            // are visible through the handler.
            bseCalibrationFileHandler.Stub(b => b.LoadStandardLocations()).Return(locations);

            analyticsServiceLocator = MockRepository.GenerateStub<IPluginsServiceLocator>();
            analyticsServiceLocator.Stub(a => a.GetService<IMicroscopeManager>()).Return(microscopeManager);
            analyticsServiceLocator.Stub(a => a.GetService<IBseCalibrationFileHandler>()).Return(bseCalibrationFileHandler);
        }

        /// <summary>
        /// The name matches the one DriveToStandard_ListedWithoutSavedPosition_Throws passes, so
        /// lookups by name find this location.
        /// </summary>
        private BseStandardLocation CreateBasicLocation() =>
            new BseStandardLocation()
            {
                StandardName = "testStandardName",
                StageX = 12.1,
                StageY = 51.2
            };

        [TearDown]
        public void TearDown() 
        {
            microscopeManager = null;
            bseCalibrationFileHandler = null;
            locations = null;
        }

        [Test]
        public void SaveStandardPositioning_StandardToSaveNotFound_Throws()
        {
            // Arrange
            var serviceUnderTest = new BseStandardPositioningService();

            // Act
            Assert.Throws<InvalidOperationException>(
                () =>
                {
                    // The location list is still empty here, so no standard by this name exists.
                    serviceUnderTest.SaveStandardPositioning(default(Position), "nonExistantStandard");
                });
        }
        [Test]
        public void DriveToStandard_ListedWithoutSavedPosition_Throws()
        {
            var serviceUnderTest = new BseStandardPositioningService();
            locations.StandardLocations.Add(CreateBasicLocation());

            // SaveStandardPositioning is never called in this test, so the listed standard has no
            // stored position.
            Assert.Throws<InvalidOperationException>(() => serviceUnderTest.DriveToStandard("testStandardName"));
        }

        [Test]
        public void SaveStandardPositioning_ExpectedStandardsSaved()
        {
            // Arrange
            var serviceUnderTest = new BseStandardPositioningService();
            var expectedLocation = CreateBasicLocation();
            locations.StandardLocations.Add(expectedLocation);
            bool saveCalled = false;

            // saveCalled turns true only if SaveStandardLocations is called with an argument
            // matching the shared locations instance, so a save of some other object would fail
            // the final assertion.
            bseCalibrationFileHandler.Stub(f => f.SaveStandardLocations(locations)).WhenCalled(p =>
            {
                Assert.IsTrue(locations != null,
                    "Expected something get something to save, but received a null reference");
                Assert.IsTrue(locations.StandardLocations != null && locations.StandardLocations.Count == 1,
                    "Expected standard locations to have one location, but it didn't");
                // This compares references, so the list must still hold the very object the test
                // added.
                Assert.IsTrue(locations.StandardLocations[0] == expectedLocation, 
                    "Expected to have ");
                saveCalled = true;
            });

            // Act
            serviceUnderTest.SaveStandardPositioning(default(Position), expectedLocation.StandardName);

            // Assert
            Assert.IsTrue(saveCalled, "Expected a save of the standard locations, but didn't get one.");
        }

        [Test]
        public void SaveStandardPositioning_StagePositioningSavedEventTriggered()
        {
            // Arrange
            var serviceUnderTest = new BseStandardPositioningService();
            var expectedLocation = CreateBasicLocation();
            locations.StandardLocations.Add(expectedLocation);
            bool savedEventTriggered = false;
            // The handler only records that the event fired; the sender and args are not checked.
            serviceUnderTest.StagePositionSaved += (sender, args) =>
            {
                savedEventTriggered = true;
            };

            // Act
            serviceUnderTest.SaveStandardPositioning(default(Position), expectedLocation.StandardName);
            
            // Assert
            Assert.IsTrue(savedEventTriggered, "Expected StagePositionSaved event to be triggered, but wasn't");
        }
    }
}
