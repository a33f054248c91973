/*
 * Tests the tile-set export service's check that a folder exists and is writable, both for a given
 * path and for the location held in configuration, and its change event. Most tests build the
 * service over Rhino Mocks stubs for directory lookup, configuration and write access, made fresh
 * in SetUp. The configuration stub hands back a real Configuration object, so tests set the export
 * location on that object and the service reads it from there. One test runs the service over the
 * real file system and a real write-access checker instead, to show that removing and re-creating
 * the folder are reported.
 */
using FluentAssertions;
using Maps.Analytics.Plugin.Services.ConfigurationService;
using NUnit.Framework;
using Rhino.Mocks;

namespace Maps.Analytics.Plugin.Services.MineralogyTileSetExportService
{
    [TestFixture]
    public class MineralogyTileSetExportServiceTests
    {
        [SetUp]
        public void SetUp()
        {
            directoryWrapperStub = MockRepository.GenerateStub<SystemInterface.IO.IDirectory>();
            configurationStub = MockRepository.GenerateStub<IConfigurationService>();
            // A real Configuration rather than a stub, so property assignments in the tests stick
            // and, as the event test relies on, setting the export location reaches the service.
            testConfiguration = new Configuration();
            // Every read of Configuration returns this same instance, so changes made through
            // testConfiguration and through configurationStub.Configuration land on one object.
            configurationStub.Stub(c => c.Configuration)
                             .Return(testConfiguration);
            writeAccessCheckerStub = MockRepository.GenerateStub<IWriteAccessChecker>();
        }

        [TearDown]
        public void TearDown()
        {
            // Dropped so no stub or setting carries into the next test; SetUp builds new ones each
            // time.
            directoryWrapperStub = null;
            configurationStub = null;
            testConfiguration = null;
            writeAccessCheckerStub = null;
        }

        [Test]
        public void ExportDirectoryIsNotValidIfItDoesntExist()
        {
            var mineralogyTileSetExportService = CreateServiceUndertest();
            string invalidDirectory = @"d:\test\export\location";
            // Exists answers false here, so the check must fail before write access matters; the
            // write-access stub is left unset in this test.
            directoryWrapperStub
                .Stub(d => d.Exists(invalidDirectory))
                .Return(false);
            bool result = mineralogyTileSetExportService.IsDirectoryValidExportLocation(invalidDirectory);
            result.Should().BeFalse();
        }

        [Test]
        public void ExportDirectoryIsNotValidIfItItLacksWritePermissions()
        {
            var mineralogyTileSetExportService = CreateServiceUndertest();
            string invalidDirectory = @"d:\test\export\location";
            directoryWrapperStub
                .Stub(d => d.Exists(invalidDirectory))
                .Return(true);
            // The folder exists, so only the false write-access answer can make the result false.
            writeAccessCheckerStub
                .Stub(w => w.HasWriteAccess(invalidDirectory))
                .Return(false);
            bool result = mineralogyTileSetExportService.IsDirectoryValidExportLocation(invalidDirectory);
            result.Should().BeFalse();
        }

        [Test]
        public void ExportDirectoryIsValidWhenItExistsAndHasWritePermissions()
        {
            var mineralogyTileSetExportService = CreateServiceUndertest();
            string validDirectory = @"d:\test\export\location";
            directoryWrapperStub
                .Stub(d => d.Exists(validDirectory))
                .Return(true);
            writeAccessCheckerStub
                .Stub(w => w.HasWriteAccess(validDirectory))
                .Return(true);
            bool result = mineralogyTileSetExportService.IsDirectoryValidExportLocation(validDirectory);
            result.Should().BeTrue();
        }

        [Test]
        public void CurrentExportLocationIsInvalidIfItDoesntExist()
        {
            var mineralogyTileSetExportService = CreateServiceUndertest();
            string invalidDirectory = @"d:\cant\save\here";
            // CurrentExportLocationIsValid takes no path; the test expects it to read this
            // configured location and check it the way IsDirectoryValidExportLocation does.
            testConfiguration.MineralogyTileSetExportLocation = invalidDirectory;
            directoryWrapperStub
                .Stub(d => d.Exists(invalidDirectory))
                .Return(false);
            bool result = mineralogyTileSetExportService.CurrentExportLocationIsValid();
            result.Should().BeFalse();
        }

        [Test]
        public void CurrentExportLocationIsInvalidIfItLacksWritePermissions()
        {
            var mineralogyTileSetExportService = CreateServiceUndertest();
            string invalidDirectory = @"d:\cant\save\here";
            testConfiguration.MineralogyTileSetExportLocation = invalidDirectory;
            directoryWrapperStub
                .Stub(d => d.Exists(invalidDirectory))
                .Return(true);
            writeAccessCheckerStub
                .Stub(w => w.HasWriteAccess(invalidDirectory))
                .Return(false);
            bool result = mineralogyTileSetExportService.CurrentExportLocationIsValid();
            result.Should().BeFalse();
        }

        [Test]
        public void CurrentExportLocationIsValidIfItExistsAndHasWritePermissions()
        {
            var mineralogyTileSetExportService = CreateServiceUndertest();
            string validDirectory = @"d:\cant\save\here";
            testConfiguration.MineralogyTileSetExportLocation = validDirectory;
            directoryWrapperStub
                .Stub(d => d.Exists(validDirectory))
                .Return(true);
            writeAccessCheckerStub
                .Stub(w => w.HasWriteAccess(validDirectory))
                .Return(true);
            bool result = mineralogyTileSetExportService.CurrentExportLocationIsValid();
            result.Should().BeTrue();
        }

        [Test]
        public void MineralogyTileSetExportLocationChanged_FiresWhenMineralogyTileSetExportLocationPropertyChanged()
        {
            var mineralogyTileSetExportService = CreateServiceUndertest();
            bool mineralogyTileSetExportLocationChanged = false;
            mineralogyTileSetExportService.MineralogyTileSetExportLocationChanged +=
                delegate { mineralogyTileSetExportLocationChanged = true; };

            // Goes through the configuration stub, which returns testConfiguration, so the
            // property set here is the one the service is expected to watch.
            configurationStub.Configuration.MineralogyTileSetExportLocation = @"d:\test\export\location";
            mineralogyTileSetExportLocationChanged.Should().BeTrue();
        }

        /// <summary>
        /// The real watcher over the real folder: removing the export folder and creating it again
        /// are both reported, and the location's validity follows; other folders beside it are not.
        /// </summary>
        [Test]
        public void RemovingAndRecreatingTheExportFolderIsReported()
        {
            // A GUID-named folder under the temp path keeps runs apart; the export folder sits one
            // level below it, so deleting the export folder leaves the parent in place.
            var parent = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "MineralogyTileSetExportServiceTests_" + System.Guid.NewGuid());
            var export = System.IO.Path.Combine(parent, "export");
            System.IO.Directory.CreateDirectory(export);
            testConfiguration.MineralogyTileSetExportLocation = export;
            // The handler may run on another thread, so each report releases this semaphore and
            // increments the count atomically, and the test waits on it with a ten-second limit
            // rather than polling.
            var changes = new System.Threading.SemaphoreSlim(0);
            var changeCount = 0;
            using (var service = new MineralogyTileSetExportService(new SystemWrapper.IO.DirectoryWrap(), configurationStub, new WriteAccessChecker()))
            {
                service.MineralogyTileSetExportLocationChanged += delegate
                {
                    System.Threading.Interlocked.Increment(ref changeCount);
                    changes.Release();
                };

                System.IO.Directory.Delete(export);
                changes.Wait(System.TimeSpan.FromSeconds(10)).Should().BeTrue("removing the folder is reported");
                service.CurrentExportLocationIsValid().Should().BeFalse();

                // The sibling folder is made before the export folder is re-created; the final
                // count of 2 expects it not to be reported as a change.
                System.IO.Directory.CreateDirectory(System.IO.Path.Combine(parent, "other"));
                System.IO.Directory.CreateDirectory(export);
                changes.Wait(System.TimeSpan.FromSeconds(10)).Should().BeTrue("creating the folder is reported");
                service.CurrentExportLocationIsValid().Should().BeTrue();
                changeCount.Should().Be(2);
            }

            // Recursive delete removes the parent and both folders after the service has been
            // disposed.
            System.IO.Directory.Delete(parent, true);
        }

        private IMineralogyTileSetExportService CreateServiceUndertest()
        {
            // Wires the shared stubs into the service; tests stub their answers after this call,
            // which works because Rhino stubs are consulted when called.
            return new MineralogyTileSetExportService(directoryWrapperStub, configurationStub, writeAccessCheckerStub);
        }

        private SystemInterface.IO.IDirectory directoryWrapperStub;
        private IConfigurationService configurationStub;
        private IWriteAccessChecker writeAccessCheckerStub;
        private Configuration testConfiguration;
    }
}
