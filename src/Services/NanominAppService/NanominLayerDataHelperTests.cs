/*
 * Tests NanominLayerDataHelper.GetRelativePath, using a helper built with a configuration provider
 * stub that the test never arranges.
 */
using System.Linq;

using Maps.Plugins.Interfaces.Services;

using NUnit.Framework;

using Rhino.Mocks;

namespace Maps.Analytics.Plugin.Services.NanominAppService
{
    [TestFixture]
    public class NanominLayerDataHelperTests
    {
        private IConfigurationProvider configurationProviderStub;
        private NanominLayerDataHelper nanominLayerDataHelperUnderTest;

        [SetUp]
        public void SetUp()
        {
            configurationProviderStub = MockRepository.GenerateStub<IConfigurationProvider>();
            nanominLayerDataHelperUnderTest = new NanominLayerDataHelper(configurationProviderStub);
        }

        /// <summary>
        /// Worked case: starting at c:\project\plugindata\analytics\92kd7s09, three ".." steps
        /// climb to c:\project (92kd7s09, then analytics, then plugindata). The path then descends
        /// into layersdata. The expected result has no trailing separator and keeps the spaces and
        /// parentheses as they are.
        /// </summary>
        [Test]
        [TestCase(@"c:\project\layersdata\layer\tile set (stitched)\T000-Z000-CH0", @"c:\project\plugindata\analytics\92kd7s09", @"..\..\..\layersdata\layer\tile set (stitched)\T000-Z000-CH0")]
        public void BuildRealtivePath(string targetPath, string startingPath, string expectedResult)
        {
            var result = nanominLayerDataHelperUnderTest.GetRelativePath(targetPath, startingPath);
            Assert.AreEqual(expectedResult, result, "Expected path " + expectedResult + ", but got " + result + " for the relative path from " + startingPath + " to " + targetPath);
        }
    }
}
