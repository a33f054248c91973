/*
 * Drives the particle calculator through a stubbed workflow to strength 0 and then to strength 1,
 * and checks the six split settings at each end. It then checks that a strength outside 0 to 1 is
 * refused and leaves the settings as they were.
 */
using System;
using ImageProcessing.SampleSegmentation;
using NUnit.Framework;
using Rhino.Mocks;

namespace Maps.Analytics.Plugin.Controls.Workflow.SegmentationWizard.Common
{
    /// <summary>
    /// The particle step's strength slider sets the split settings the segmentor is run with.
    /// </summary>
    [TestFixture]
    public class ParticleSplitStrengthCalculatorTests
    {
        [Test]
        public void UpdatePropertiesValues_StrengthRunsEachSettingFromItsLowToItsHighEnd_OutsideZeroToOneThrows()
        {
            var settings = new ParticleSplitterSettings();
            var workflow = MockRepository.GenerateStub<ISegmentationWizardWorkflow>();
            workflow.Stub(w => w.ParticleSplitSettings).Return(settings);
            var calculator = new ParticleSplitStrengthCalculator(workflow);

            calculator.UpdatePropertiesValues(0);
            // At strength 0, FDeaggThresh starts at 40 and FStepSize starts at 6. These are the
            // two settings that fall, to 3 and 0, as strength rises to 1.
            Assert.AreEqual(new double[] { 0, 0, 40, 0, 0, 6 }, Values(settings.MlaSplitSettings));

            calculator.UpdatePropertiesValues(1);
            Assert.AreEqual(new double[] { 10, 12, 3, 2, 2, 0 }, Values(settings.MlaSplitSettings));

            Assert.Throws<ArgumentException>(() => calculator.UpdatePropertiesValues(1.5));
            // 10 is the EDeaggAmount left by the strength-1 call above, so the refused 1.5 must
            // not have overwritten it.
            Assert.AreEqual(10, settings.MlaSplitSettings.EDeaggAmount, "a refused strength changes nothing");
        }

        /// <summary>
        /// The element order here matches the expected arrays above.
        /// </summary>
        private static double[] Values(MlaSplitSettings mla) => new double[] { mla.EDeaggAmount, mla.TDeaggPercent, mla.FDeaggThresh, mla.EStepSize, mla.TStepSize, mla.FStepSize };
    }
}
