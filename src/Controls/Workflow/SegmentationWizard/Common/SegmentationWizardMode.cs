namespace Maps.Analytics.Plugin.Controls.Workflow.SegmentationWizard.Common
{
    /// <summary>
    /// The ways the wizard can run.
    /// </summary>
    public enum SegmentationWizardMode
    {
        Grid,
        Centroid,

        /// <summary>
        /// Only available for single tile acquisitions
        /// </summary>
        BseThresholdOnly
    }
}
