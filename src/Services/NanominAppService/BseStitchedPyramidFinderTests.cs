/*
 * Unit tests for BseStitchedPyramidFinder.FindBsePyramidPath, built on Rhino Mocks stubs. The
 * constructor points AnalyticsServices at a lambda that reads the analyticsServicesStub field, and
 * each SetUp replaces that stub with a fresh one whose IDirectory service is directoryStub. Each
 * test sets up answers for Exists and GetDirectories on directoryStub and a ReferenceChannelIndex
 * on the tile layer. It then checks either the returned folder path or the type of exception
 * thrown.
 */
using System;

using Maps.Plugins.Interfaces;
using Maps.Plugins.Interfaces.Services;
using Maps.Plugins.Interfaces.Services.ServiceLocator;
using NUnit.Framework;
using Rhino.Mocks;
using SystemInterface.IO;

namespace Maps.Analytics.Plugin.Services.NanominAppService
{
    [TestFixture]
    public class BseStitchedPyramidFinderTests
    {
        private IPluginsServiceLocator analyticsServicesStub;
        private IDirectory directoryStub;
        private BseStitchedPyramidFinder bseStitchedPyramidFinderUnderTest;
        private ITileLayer tileLayerStub;

        public BseStitchedPyramidFinderTests()
        {
            // The lambda reads the field each time it runs, so it always yields whichever stub the
            // latest SetUp created.
            AnalyticsServices.SetLocationProvider(() => analyticsServicesStub);
        }

        [SetUp]
        public void SetUp()
        {
            analyticsServicesStub = MockRepository.GenerateStub<IPluginsServiceLocator>();
            directoryStub = MockRepository.GenerateStub<IDirectory>();
            // The finder's directory calls reach directoryStub only if it resolves IDirectory
            // through this locator.
            analyticsServicesStub.Stub(a => a.GetService<IDirectory>()).Return(directoryStub);
            bseStitchedPyramidFinderUnderTest = new BseStitchedPyramidFinder();
            tileLayerStub = MockRepository.GenerateStub<ITileLayer>();
        }

        [TearDown]
        public void TearDown()
        {
            // After this, any locator lookup through the constructor's lambda yields null until
            // the next SetUp.
            analyticsServicesStub = null;
            directoryStub = null;
            bseStitchedPyramidFinderUnderTest = null;
            tileLayerStub = null;
        }

        [Test]
        public void FindBsePyramidPath_HappyPath()
        {
            // Arrange
            tileLayerStub.ReferenceChannelIndex = 1;
            // IgnoreArguments makes Exists return true for every path passed, whatever its text.
            directoryStub.Stub(d => d.Exists("anything")).IgnoreArguments().Return(true);
            var searchPath = "pyramidPath";
            var channel0Path = "T000-Z000-CH0";
            var channel1Path = "T000-Z000-CH1";
            // The two folder names differ only in their CH suffix, so with ReferenceChannelIndex 1
            // the CH1 entry is the one expected back.
            directoryStub.Stub(d => d.GetDirectories(searchPath)).Return(new[] { channel0Path, channel1Path });


            // Test
            var result = bseStitchedPyramidFinderUnderTest.FindBsePyramidPath(tileLayerStub, searchPath);

            // Assert
            Assert.AreEqual(channel1Path, result, "Expected result of a channel 1 path but didn't get it.");
        }

        [Test]
        public void FindBsePyramidPath_NoPyramidFolder_Throws()
        {
            // Arrange
            tileLayerStub.ReferenceChannelIndex = 2;
            directoryStub.Stub(d => d.Exists("anything")).IgnoreArguments().Return(true);
            var searchPath = "pyramidPath";
            var channel0Path = "T000-Z000-CH0";
            var channel1Path = "T000-Z000-CH1";
            directoryStub.Stub(d => d.GetDirectories(searchPath)).Return(new[] { channel0Path, channel1Path });


            // Test + Assert
            Assert.Throws<InvalidOperationException>(() => bseStitchedPyramidFinderUnderTest.FindBsePyramidPath(tileLayerStub, searchPath),
                "Expected to get an invalid operation exception when no pyramid path exists, but didn't");
        }

        [Test]
        public void FindBsePyramidPath_NullTileLayer_Throws()
        {
            // Arrange
            tileLayerStub = null;
            directoryStub.Stub(d => d.Exists("anything")).IgnoreArguments().Return(true);
            var searchPath = "pyramidPath";


            // Test + Assert
            Assert.Throws<InvalidOperationException>(() => bseStitchedPyramidFinderUnderTest.FindBsePyramidPath(tileLayerStub, searchPath),
                "Expected to get an invalid operation exception when a null tile layer is passed, but didn't");
        }

        [Test]
        public void FindBsePyramidPath_NonExistantPath_Throws()
        {
            // Arrange
            var searchPath = "pyramidPath";
            // Exists is false for every path, and GetDirectories is never stubbed. The tile layer
            // is still the SetUp stub with its default ReferenceChannelIndex, so the expected
            // DirectoryNotFoundException must come from the missing-folder check.
            directoryStub.Stub(d => d.Exists("anything")).IgnoreArguments().Return(false);


            // Test + Assert
            Assert.Throws<System.IO.DirectoryNotFoundException>(() => bseStitchedPyramidFinderUnderTest.FindBsePyramidPath(tileLayerStub, searchPath),
                "Expected to get an directory not found exception when passed path doesn't exists, but didn't");
        }
    }
}
