/*
 * Maps one normalized strength fraction onto three advanced grain segmentation settings of the
 * workflow, so that one slider moves them together. Each setting has its own ValueRange, and
 * UpdatePropertiesValues writes the value of each range at that fraction straight into the
 * workflow's advanced settings.
 */
using System;
using Maps.Analytics.Plugin.Common;

namespace Maps.Analytics.Plugin.Controls.Workflow.SegmentationWizard.Common
{
    public class GrainSplitStrengthCalculator : ISegmentationPropertyCalculator
    {
        private readonly ISegmentationWizardWorkflow workflow;

        /// <summary>
        /// This is the lower bound of the fallback grid range, which keeps the grid pixel size
        /// above zero.
        /// </summary>
        private const double minimumPossibleGrainSizeUm = 0.1;

        private readonly ValueRange fallbackGridSizeUm;
        private readonly ValueRange kmeansAverageMicronsPerCluster;
        private readonly ValueRange minimumGrainAreaUm2ForPixelOutlierRejection;

        public GrainSplitStrengthCalculator(ISegmentationWizardWorkflow workflow)
        {
            this.workflow = workflow;

            fallbackGridSizeUm = new ValueRange(minimumPossibleGrainSizeUm, 10);
            kmeansAverageMicronsPerCluster = new ValueRange(1, 2000);
            minimumGrainAreaUm2ForPixelOutlierRejection = new ValueRange(0, 1000);
        }

        public void UpdatePropertiesValues(double rangePercent)
        {
            // Both ends are accepted, so 0 and 1 are valid. A step Strength of 50 arrives here as
            // 0.5. A rejected fraction throws before any setting is written.
            if(rangePercent < 0 || rangePercent > 1)
                throw new ArgumentException("range percent input should be between 0 to 1");

            workflow.GrainSegmentationSettings.AdvancedSettings.FallBackGridModePixelSizeInMicrons = fallbackGridSizeUm.GetExactValue(rangePercent);
            workflow.GrainSegmentationSettings.AdvancedSettings.KmeansAverageMicronsPerCluster = kmeansAverageMicronsPerCluster.GetExactValue(rangePercent);
            workflow.GrainSegmentationSettings.AdvancedSettings.MinimumGrainAreaUm2ForPixelOutlierRejection = minimumGrainAreaUm2ForPixelOutlierRejection.GetExactValue(rangePercent);
        }
    }
}
