/*
 * Two adjustment modes; Simple is first and so the default.
 */
namespace Maps.Analytics.Plugin.Controls.Workflow.SegmentationWizard.Common
{
    public enum AdjustmentMode
    {
        Simple,
        Advanced
    }
}
