/*
 * Checks that a strength of 0.5 from the grain step's calculator puts each of three advanced grain
 * settings at the middle of its range. The settings are reached through a stubbed workflow's
 * GrainSegmentationSettings.
 */
using ImageProcessing.SampleSegmentation;
using NUnit.Framework;
using Rhino.Mocks;

namespace Maps.Analytics.Plugin.Controls.Workflow.SegmentationWizard.Common
{
    /// <summary>
    /// The grain step's strength slider sets the advanced grain settings, unrounded.
    /// </summary>
    [TestFixture]
    public class GrainSplitStrengthCalculatorTests
    {
        [Test]
        public void UpdatePropertiesValues_HalfStrength_SetsTheMiddleOfEachRange()
        {
            var settings = new GrainSegmentationSettings();
            var workflow = MockRepository.GenerateStub<ISegmentationWizardWorkflow>();
            workflow.Stub(w => w.GrainSegmentationSettings).Return(settings);

            // The calculator writes into the same settings object the stub hands out, so the
            // asserts read back what it set.
            new GrainSplitStrengthCalculator(workflow).UpdatePropertiesValues(0.5);

            Assert.AreEqual(5.05, settings.AdvancedSettings.FallBackGridModePixelSizeInMicrons, 1e-9);
            Assert.AreEqual(1000.5, settings.AdvancedSettings.KmeansAverageMicronsPerCluster, 1e-9);
            Assert.AreEqual(500, settings.AdvancedSettings.MinimumGrainAreaUm2ForPixelOutlierRejection, 1e-9);
        }
    }
}
