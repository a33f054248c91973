using FluentAssertions;
using Maps.Analytics.Plugin.Common.DataContractSerializer;
using Maps.Plugins.Interfaces;
using Maps.Plugins.Interfaces.Services.AnalyticsService;
using NUnit.Framework;
using Rhino.Mocks;
using System;
using System.IO;
using SystemInterface.IO;

namespace Maps.Analytics.Plugin.Common
{
    [TestFixture]
    public class BseCalibrationFileHandlerTests : TestSetupBase
    {
        private IPath pathWrapperStub;
        private IFile fileWrapperStub;
        private IDirectory directoryWrapperStub;

        private IBseCalibrationFileSettings bseCalibrationFileSettingsStub;

        /// <summary>
        /// Dependency injection to make calls to serializer stubbable.
        /// </summary>
        private IDataContractSerializerWrapperFactory dataContractSerializerWrapperFactoryStub;

        /// <summary>
        /// A stub to represent the microscope manager that is implementing a plug-in and will be used to fetch microscope properties such as the model of the microscope.
        /// </summary>
        private IMicroscopeManager microscopeManagerStub;
        /// <summary>
        /// Stub to return an implementation of the analytics service to save calibration and standard location files.
        /// </summary>
        private IAnalyticsService analyticsServiceStub;

        /// <summary>
        /// Serializer wrapper stub that will implement the save and load of the calibration data, microscope manager data and microscope properties data to XML files.
        /// </summary>
        private IDataContractSerializerWrapper<BseCalibration> bseCalibrationSerializerStub;
        /// <summary>
        /// Serializer wrapper stub that will implement the save and load of the calibration data, microscope manager data and microscope properties data to XML files.
        /// </summary>
        private IDataContractSerializerWrapper<BseStandardLocations> bseStandardLocationsSerializerStub;

        /// <summary>
        /// Stub that will be returned by the analytics service that provides way to save imaging settings between program runs.
        /// </summary>
        private IAnalyticsConsumer analyticsConsumerStub;

        private IBseStandardLocationsFactory bseStandardLocationsFactory;

        /// <summary>
        /// SetUp method run before every test.
        /// </summary> 
        [SetUp]
        public override void SetUp()
        {
            base.SetUp();
            //Create stub objects, each stub is a separate interface that we wish to remove from our testing and instead replace with a fake implementation that
            //doesn't change the behaviour in any way but just replaces the original implementation with one that we implement here.

            //Stub to return fake directory locations needed for saving/loading the calibration files (fake locations because we only want to test the behaviour not really worry it's OS/hard drive implementation).
            pathWrapperStub = MockRepository.GenerateStub<IPath>();
            fileWrapperStub = MockRepository.GenerateStub<IFile>();
            directoryWrapperStub = MockRepository.GenerateStub<IDirectory>();

            // This is called before any test-specific stubs, because several of them read these
            // settings values to build the paths they expect.
            CreateFileSettingsStub();

            dataContractSerializerWrapperFactoryStub = MockRepository.GenerateStub<IDataContractSerializerWrapperFactory>();

            microscopeManagerStub = MockRepository.GenerateStub<IMicroscopeManager>();
            Guid mmPluginGuid = Guid.NewGuid();
            // A fresh Guid is used on every run, so the stubs below only match if the handler
            // takes the Guid from this manager.
            microscopeManagerStub.Stub(mm => mm.PluginGuid).Return(mmPluginGuid);

            analyticsServiceStub = MockRepository.GenerateStub<IAnalyticsService>();

            bseCalibrationSerializerStub = MockRepository.GenerateStub<IDataContractSerializerWrapper<BseCalibration>>();
            bseStandardLocationsSerializerStub = MockRepository.GenerateStub<IDataContractSerializerWrapper<BseStandardLocations>>();

            bseStandardLocationsFactory = MockRepository.GenerateStub<IBseStandardLocationsFactory>();

            // Each serializer type gets its own stub, so calibration saves and standard-location
            // saves can be watched separately.
            dataContractSerializerWrapperFactoryStub.Stub(f => f.Create<BseCalibration>()).Return(bseCalibrationSerializerStub);
            dataContractSerializerWrapperFactoryStub.Stub(f => f.Create<BseStandardLocations>()).Return(bseStandardLocationsSerializerStub);

            analyticsConsumerStub = MockRepository.GenerateStub<IAnalyticsConsumer>();
            // The consumer is only returned for the microscope manager's own plug-in Guid. A
            // lookup with any other Guid gets no consumer.
            analyticsServiceStub.Stub(a => a.GetAnalyticsConsumer(mmPluginGuid)).Return(analyticsConsumerStub);

            // This must come after the path stub is created; CreateFileHandler then receives a
            // stub that already combines paths.
            UseIOPathImplementation();
        }

        /// <summary>
        /// Common cleanup method.
        /// </summary>
        [TearDown]
        public override void TearDown()
        {
            base.TearDown();
            // Fields are cleared so that no stub carries over into the next test; SetUp creates
            // them all again.
            pathWrapperStub = null;
            fileWrapperStub = null;

            dataContractSerializerWrapperFactoryStub = null;

            microscopeManagerStub = null;
            analyticsServiceStub = null;
        }

        private void CreateFileSettingsStub()
        {
            bseCalibrationFileSettingsStub = MockRepository.GenerateStub<IBseCalibrationFileSettings>();
            // These are plain relative names, so the tests can check saved paths with simple
            // StartWith and EndWith tests on them.
            bseCalibrationFileSettingsStub.Stub(fileSettings => fileSettings.BseCalibrationRootDirectory).Return(@"bseCalibrationRootDirectory");
            bseCalibrationFileSettingsStub.Stub(fileSettings => fileSettings.CalibrationsSaveDirectory).Return(@"calibrationsDirectory");
            bseCalibrationFileSettingsStub.Stub(fileSettings => fileSettings.StandardLocationsSaveFileName).Return(@"locations.xml");
            bseCalibrationFileSettingsStub.Stub(fileSettings => fileSettings.CalibrationSaveFileName).Return(@"calibration.xml");
            bseCalibrationFileSettingsStub.Stub(fileSettings => fileSettings.ImageSettingsFileName).Return(@"imageSettings.xml");
        }

        private BseCalibrationFileHandler CreateFileHandler()
        {
            return new BseCalibrationFileHandler(pathWrapperStub, fileWrapperStub, directoryWrapperStub, bseCalibrationFileSettingsStub, dataContractSerializerWrapperFactoryStub, microscopeManagerStub, analyticsServiceStub, bseStandardLocationsFactory);
        }

        //Provide an implementation of the IO path that correctly combines directories.
        //DLL contained within executing assembly only has IOPath stubbed as static classes don't need an instance to be called on.
        //https://stackoverflow.com/questions/11844897/how-to-stub-out-a-static-method-with-rhino-mocks#:~:text=You%20cannot%20stub%20a%20static%20method%20in%20any,as%20I%20know.%20There%20is%20more%20info%20here.
        //As we cannot stub it, we'll just provide an implementation of behaviour that is the same as it would've been in the original.
        private void UseIOPathImplementation()
        {
            // Rhino Mocks matches a call with the same number of arguments, so this two-string
            // stub only covers Combine calls that pass exactly two parts. Any other call count
            // falls back to the stub's default result.
            pathWrapperStub.Stub(p => p.Combine("", ""))
                .IgnoreArguments()
                .WhenCalled(p =>
                {
                    string combinedPath = "";
                    // The arguments are joined left to right with System.IO.Path.Combine, starting
                    // from an empty string. For example ("calibrationsDirectory",
                    // "calibration.xml") gives "calibrationsDirectory\calibration.xml". Without
                    // this, the path assertions in these tests would only see the placeholder
                    // value.
                    foreach(string s in (object[])p.Arguments)
                    {
                        combinedPath = System.IO.Path.Combine(combinedPath, s);
                    }
                    // The value passed to Return is only there to satisfy the Rhino Mocks syntax.
                    // The ReturnValue set here is what the caller actually receives.
                    p.ReturnValue = combinedPath;//Need to set the return value manually because we want to ignore the arguments to the original method but then have to add them all in again to make sure we return the correct value.
                }).Return("notused");
        }

        //Mock loading of one calibration file from a given directory (including a cutdown image settings file that exists would be loaded with it).
        private void StubCalibrationSaved(string location, out BseCalibration calibration)
        {
            // These use the real System.IO.Path, so the results match the paths produced by the
            // Combine stub built in UseIOPathImplementation.
            var calibrationFile = Path.Combine(location, bseCalibrationFileSettingsStub.CalibrationSaveFileName);
            var imageSettingsFile = Path.Combine(location, bseCalibrationFileSettingsStub.ImageSettingsFileName);
            calibration = new BseCalibration();

            // The Read stub only matches this exact file path. A handler that builds a different
            // path gets no calibration back from the serializer.
            bseCalibrationSerializerStub.Stub(s => s.Read(calibrationFile)).Return(calibration);

            var fakeImageSettings = MockRepository.GenerateMock<IAnalyticsConsumerImagingSettings>();
            // The imaging settings are keyed on the file that sits next to the calibration file in
            // the same folder. This same instance is set on the calibration so that a loaded
            // result can be compared with it.
            analyticsConsumerStub.Stub(b => b.LoadImagingSettings(imageSettingsFile)).Return(fakeImageSettings);
            calibration.ImagingSettings = fakeImageSettings;
        }

        #region Constructor_Tests

        [Test]
        public void ConstructorTest()
        {
            Assert.DoesNotThrow(() => { CreateFileHandler(); });
        }
        #endregion

        #region SaveCalibration

        [Test]
        public void CreatesUniqueFolderForSavedCalibration()
        {
            BseCalibrationFileHandler fileHandler = CreateFileHandler();

            BseCalibration stubCalibration = new BseCalibration();
            // Every save test sets ImagingSettings, because saving a calibration also saves its
            // imaging settings.
            stubCalibration.ImagingSettings = MockRepository.GenerateStub<IAnalyticsConsumerImagingSettings>();

            bool uniqueFolderCreatedDuringCalibrationSave = false;

            //Record when a unique folder is created.
            directoryWrapperStub.Stub(d => d.CreateDirectory(Arg<string>.Is.Anything))
                .WhenCalled(p =>
                {
                    // Rhino Mocks hands the call's arguments over as an object array, and index 0
                    // is the directory path given to CreateDirectory.
                    string calibrationLocationDirectory = ((object[])p.Arguments)[0] as string;

                    // The calibrations save directory on its own doesn't count; only a path below
                    // it counts. For example, "calibrationsDirectory\abc" passes but
                    // "calibrationsDirectory" does not. StartWith is a plain string prefix test,
                    // so a sibling folder name that begins with the same text would also pass.
                    bool uniqueDirectory = calibrationLocationDirectory != bseCalibrationFileSettingsStub.CalibrationsSaveDirectory && calibrationLocationDirectory.StartsWith(bseCalibrationFileSettingsStub.CalibrationsSaveDirectory);
                    if (uniqueDirectory)
                    {
                        //It is a unique folder, not just the root directory that was globally specified.
                        uniqueFolderCreatedDuringCalibrationSave = true;
                    }
                });

            fileHandler.SaveCalibration(stubCalibration);

            uniqueFolderCreatedDuringCalibrationSave.Should().BeTrue();
        }

        [Test]
        public void SavesCalibrationToExpectedFileName()
        {
            BseCalibrationFileHandler fileHandler = CreateFileHandler();

            BseCalibration stubCalibration = new BseCalibration();
            stubCalibration.ImagingSettings = MockRepository.GenerateStub<IAnalyticsConsumerImagingSettings>();
            string saveFile = null;
            bseCalibrationSerializerStub.Stub(s => s.Save("", null)).IgnoreArguments()
                    .WhenCalled(p => { saveFile = ((object[])p.Arguments)[0] as string; });

            fileHandler.SaveCalibration(stubCalibration);

            saveFile.Should().NotBeNullOrEmpty();
            saveFile.Should().EndWith(bseCalibrationFileSettingsStub.CalibrationSaveFileName);
        }

        [Test]
        public void UpdatesTheSaveDateWhenSavingsCalibration()
        {
            BseCalibrationFileHandler fileHandler = CreateFileHandler();
            // This fixed past date must be replaced by the handler during the save.
            DateTime initialDate = new DateTime(2020, 10, 12);//This value should be overwritten when saved (otherwise we wouldn't know when specific calibrations were saved if the dates weren't refreshed).
            BseCalibration stubCalibration = new BseCalibration();
            stubCalibration.ImagingSettings = MockRepository.GenerateStub<IAnalyticsConsumerImagingSettings>();
            stubCalibration.SaveDate = initialDate;

            fileHandler.SaveCalibration(stubCalibration);

            DateTime actualDate = stubCalibration.SaveDate;
            actualDate.Should().NotBe(initialDate);
            // Checking "newer than" rather than an exact value avoids depending on the clock and
            // its sub-second precision.
            bool dateIsNewer = actualDate > initialDate;//Ignore milliseconds difference.
            dateIsNewer.Should().BeTrue();
        }

        [Test]
        public void SerializesCalibrationWhenSaving()
        {
            BseCalibrationFileHandler fileHandler = CreateFileHandler();
            BseCalibration calibration = new BseCalibration();
            calibration.ImagingSettings = MockRepository.GenerateStub<IAnalyticsConsumerImagingSettings>();

            bool calibrationSerialized = false;

            bseCalibrationSerializerStub.Stub(s => s.Save(Arg<string>.Is.Anything, Arg<BseCalibration>.Is.Anything)).WhenCalled(p => {
                // Index 1 is the object passed to Save. Reference equality checks that the handler
                // hands over the same instance it was given, not a copy.
                var calibrationWrittenToDisk = ((object[])p.Arguments)[1] as BseCalibration;
                if (calibrationWrittenToDisk == calibration)
                {
                    calibrationSerialized = true;
                }
            });

            fileHandler.SaveCalibration(calibration);

            calibrationSerialized.Should().BeTrue();
        }

        [Test]
        public void ImageSettingsSavedWhenCalibrationSaved()
        {
            BseCalibrationFileHandler fileHandler = CreateFileHandler();
            BseCalibration calibration = new BseCalibration();
            bool imageSettingsSaved = false;

            IAnalyticsConsumerImagingSettings imageSettingsStub = MockRepository.GenerateStub<IAnalyticsConsumerImagingSettings>();
            imageSettingsStub.Stub(i => i.Save("")).IgnoreArguments().WhenCalled(p => { imageSettingsSaved = true; });

            calibration.ImagingSettings = imageSettingsStub;

            fileHandler.SaveCalibration(calibration);

            imageSettingsSaved.Should().BeTrue();
        }

        [Test]
        public void ImageSettingsSavedWithCorrectFileName()
        {
            BseCalibrationFileHandler fileHandler = CreateFileHandler();
            BseCalibration calibration = new BseCalibration();
            string imageSavedFileName = "";

            IAnalyticsConsumerImagingSettings imageSettingsStub = MockRepository.GenerateStub<IAnalyticsConsumerImagingSettings>();
            imageSettingsStub.Stub(i => i.Save("")).IgnoreArguments().WhenCalled(p => { imageSavedFileName = ((object[])p.Arguments)[0] as string; });

            calibration.ImagingSettings = imageSettingsStub;

            fileHandler.SaveCalibration(calibration);

            imageSavedFileName.Should().EndWith(bseCalibrationFileSettingsStub.ImageSettingsFileName);
        }

        [Test]
        public void ImageSettingsSavedNextToCalibrationFile()
        {
            BseCalibrationFileHandler fileHandler = CreateFileHandler();
            BseCalibration calibration = new BseCalibration();

            string calibrationSaveDirectory = "1";
            bseCalibrationSerializerStub.Stub(s => s.Save("", null)).IgnoreArguments()
                .WhenCalled(p => {
                    var saveFileName = ((object[])p.Arguments)[0] as string;
                    // Only the directory part is kept, so the check compares folders and ignores
                    // the differing file names.
                    calibrationSaveDirectory = System.IO.Path.GetDirectoryName(saveFileName);
                });

            string imageSettingsSaveDirectory = "2";
            IAnalyticsConsumerImagingSettings imageSettingsStub = MockRepository.GenerateStub<IAnalyticsConsumerImagingSettings>();
            imageSettingsStub.Stub(i => i.Save("")).IgnoreArguments().WhenCalled(p =>
            {
                var saveFileName = ((object[])p.Arguments)[0] as string;
                imageSettingsSaveDirectory = System.IO.Path.GetDirectoryName(saveFileName);
            });

            calibration.ImagingSettings = imageSettingsStub;

            // Both directories start out different, so the final equality check can only pass if
            // both Save callbacks actually ran and wrote over the starting values.
            Assert.AreNotEqual(imageSettingsSaveDirectory, calibrationSaveDirectory, "value for save directories for image settings and calibration file must be different at the start of the test to ensure they match by the end.");

            fileHandler.SaveCalibration(calibration);

            imageSettingsSaveDirectory.Should().Be(calibrationSaveDirectory);
        }

        #endregion

        #region SaveStandardLocations

        [Test]
        public void StandardLocationsSavedToCorrectPath()
        {
            var fileHandler = CreateFileHandler();
            BseStandardLocations startingLocations = new BseStandardLocations();

            string saveFile = "";
            bseStandardLocationsSerializerStub.Stub(s => s.Save("", null)).IgnoreArguments()
                .WhenCalled(p => { saveFile = ((object[])p.Arguments)[0] as string; });

            fileHandler.SaveStandardLocations(startingLocations);

            saveFile.Should().NotBeNullOrEmpty();
            saveFile.Should().StartWith(bseCalibrationFileSettingsStub.BseCalibrationRootDirectory);
            saveFile.Should().EndWith(bseCalibrationFileSettingsStub.StandardLocationsSaveFileName);
        }
        #endregion
        #region LoadStandardLocations

        [Test]
        public void LoadStandardLocationsFromDiskIfTheyExist()
        {
            BseCalibrationFileHandler fileHandler = CreateFileHandler();
            string expectedLocationsFileDir = System.IO.Path.Combine(bseCalibrationFileSettingsStub.BseCalibrationRootDirectory, bseCalibrationFileSettingsStub.StandardLocationsSaveFileName);
            // The path must be built the same way the handler builds it, because Exists only
            // returns true for this exact string.
            fileWrapperStub.Stub(f => f.Exists(expectedLocationsFileDir)).Return(true);

            bool readStandardLocationsFromDiskRequested = false;
            bseStandardLocationsSerializerStub.Stub(s => s.Read(expectedLocationsFileDir))
                .WhenCalled(p => { readStandardLocationsFromDiskRequested = true; });

            var outStandardLocations = fileHandler.LoadStandardLocations();

            readStandardLocationsFromDiskRequested.Should().BeTrue();
        }

        [Test]
        public void CreatesNewStandardLocationsIfNothingSaved()
        {
            BseCalibrationFileHandler fileHandler = CreateFileHandler();
            string expectedLocationsFileDir = System.IO.Path.Combine(bseCalibrationFileSettingsStub.BseCalibrationRootDirectory, bseCalibrationFileSettingsStub.StandardLocationsSaveFileName);
            // Exists returns false here, so the handler has to fall back to the factory instead of
            // reading from disk.
            fileWrapperStub.Stub(f => f.Exists(expectedLocationsFileDir)).Return(false);

            bool newStandardsCreatedFromScratch = false;
            bseStandardLocationsFactory.Stub(f => f.Create())
                .WhenCalled(p => { newStandardsCreatedFromScratch = true; });

            var outStandardLocations = fileHandler.LoadStandardLocations();

            newStandardsCreatedFromScratch.Should().BeTrue();
        }
        #endregion

        #region GetExistingCalibrations

        [Test]
        public void AlwaysReturnsListOfCalibrationsEvenIfEmpty()
        {
            BseCalibrationFileHandler fileHandler = CreateFileHandler();
            // No directory stubs are set here, so this covers the case where nothing has been
            // saved yet.
            var outCalibrations = fileHandler.GetExistingCalibrations();

            outCalibrations.Should().NotBeNull();
        }

        [Test]
        public void LoadsAllCalibrationsWithinDirectories()
        {
            BseCalibrationFileHandler fileHandler = CreateFileHandler();

            string calibration1Dir = "calibration1Dir";
            BseCalibration calibration1;
            StubCalibrationSaved(calibration1Dir, out calibration1);

            string calibration2Dir = "calibration2Dir";
            BseCalibration calibration2;
            StubCalibrationSaved(calibration2Dir, out calibration2);

            string calibration3Dir = "calibration3Dir";
            BseCalibration calibration3;
            StubCalibrationSaved(calibration3Dir, out calibration3);

            //Setup initial directory state that shows the three directories inside the calibration directory.
            directoryWrapperStub.Stub(d => d.Exists(bseCalibrationFileSettingsStub.BseCalibrationRootDirectory)).Return(true);
            // Both the root and the calibrations directory are reported as present. The directory
            // listing below then returns three folders, and each has a calibration stubbed inside
            // it.
            directoryWrapperStub.Stub(d => d.Exists(bseCalibrationFileSettingsStub.CalibrationsSaveDirectory)).Return(true);
            directoryWrapperStub.Stub(d => d.GetDirectories(bseCalibrationFileSettingsStub.CalibrationsSaveDirectory)).Return(new string[] { calibration1Dir, calibration2Dir, calibration3Dir });

            //Run the test.
            var outCalibrations = fileHandler.GetExistingCalibrations();

            //Check correct calibrations loaded from the overall returned list (note this assumes the return parameter isn't in the correct order as when we create it we pass the calibrations in a different order from the UI).
            outCalibrations.Count.Should().Be(3);
            // Contain is used instead of checking position, so the order of the returned list is
            // not part of this test.
            outCalibrations.Should().Contain(calibration1);
            outCalibrations.Should().Contain(calibration2);
            outCalibrations.Should().Contain(calibration3);
        }

        #endregion

        #region DeleteCalibrationFromDisk

        [Test]
        public void DeletingCalibrationFromDiskUsesCachedSavedLocation()
        {
            BseCalibrationFileHandler fileHandler = CreateFileHandler();
            BseCalibration calibration = new BseCalibration();
            string saveDirectory = "testDirectoryLocation";

            //Manually add cached value to check it's used to delete folder (not test intended to call save code).
            fileHandler.CachedSaveLocationsForCalibrations.Add(calibration, saveDirectory);

            bool calibrationFolderDeleted = false;
            // This only matches a recursive delete of that exact folder. A non-recursive delete,
            // or a delete of another path, leaves the flag false.
            directoryWrapperStub.Stub(d => d.Delete(saveDirectory, true)).WhenCalled(p => { calibrationFolderDeleted = true; });

            //Run the test.
            fileHandler.DeleteCalibrationFromDisk(calibration);

            //Check it was deleted.
            calibrationFolderDeleted.Should().BeTrue();
        }
        #endregion
    }
}
