using Nano.MathLib;

namespace Maps.Analytics.Plugin.Controls.Workflow.SegmentationWizard.Common
{
    /// <summary>
    /// Scales the ranges of the segmentation properties.
    /// </summary>
    public interface ISegmentationPropertyCalculator
    {
        /// <summary>
        /// Given a range value percentage, updates the min/max values of all properties property
        /// </summary>
        void UpdatePropertiesValues(double rangePercent);
    }
}
