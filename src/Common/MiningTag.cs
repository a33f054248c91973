namespace Maps.Analytics.Plugin.Common
{
    /// <summary>
    /// Tags on tilesets used in mining workflows.
    /// </summary>
    public enum MiningTag
    {
        /// <summary>
        /// The order matters if these values are stored as numbers. Add new tags at the end.
        /// </summary>
        MineralogyProjectName,
        Survey,
        Sample,
        SampleWeight,
        SizeFraction,
        SizeFractionWeightPercentage,
        Replicate,
        SurveyDescription,
        SampleDescription,
    }
}
