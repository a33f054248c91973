/*
 * Turns one normalized strength fraction into six integer MLA split settings on the workflow's
 * particle split settings. These are three deagglomeration values and three step sizes, each read
 * from its own ValueRange.
 */
using System;
using Maps.Analytics.Plugin.Common;

namespace Maps.Analytics.Plugin.Controls.Workflow.SegmentationWizard.Common
{
    public class ParticleSplitStrengthCalculator : ISegmentationPropertyCalculator
    {
        private readonly ISegmentationWizardWorkflow segmentationWizard;

        private readonly ValueRange eDeagg;
        private readonly ValueRange tDeagg;
        private readonly ValueRange fDeagg;

        private readonly ValueRange eStepSize;
        private readonly ValueRange tStepSize;
        private readonly ValueRange fStepSize;

        public ParticleSplitStrengthCalculator(ISegmentationWizardWorkflow workflow)
        {
            segmentationWizard = workflow;

            eDeagg = new ValueRange(0, 10);
            tDeagg = new ValueRange(0, 12);
            // The F threshold and F step size are built with the larger bound first (40 then 3, 6
            // then 0), which is the reverse order of the E and T ranges.
            fDeagg = new ValueRange(40, 3);

            eStepSize = new ValueRange(0, 2);
            tStepSize = new ValueRange(0, 2);
            fStepSize = new ValueRange(6, 0);
        }

        public void UpdatePropertiesValues(double rangePercent)
        {
            // Fractions outside 0 to 1 are rejected before any setting is touched, so a failed
            // call leaves all six values unchanged.
            if(rangePercent < 0 || rangePercent > 1)
                throw new ArgumentException("range percent input should be between 0 to 1");

            // Every target here is an integer setting, which is why GetValue is used rather than
            // the GetExactValue of the grain calculator.
            segmentationWizard.ParticleSplitSettings.MlaSplitSettings.EDeaggAmount = eDeagg.GetValue(rangePercent);
            segmentationWizard.ParticleSplitSettings.MlaSplitSettings.TDeaggPercent = tDeagg.GetValue(rangePercent);
            segmentationWizard.ParticleSplitSettings.MlaSplitSettings.FDeaggThresh = fDeagg.GetValue(rangePercent);

            segmentationWizard.ParticleSplitSettings.MlaSplitSettings.EStepSize = eStepSize.GetValue(rangePercent);
            segmentationWizard.ParticleSplitSettings.MlaSplitSettings.TStepSize = tStepSize.GetValue(rangePercent);
            segmentationWizard.ParticleSplitSettings.MlaSplitSettings.FStepSize = fStepSize.GetValue(rangePercent);
        }
    }
}
