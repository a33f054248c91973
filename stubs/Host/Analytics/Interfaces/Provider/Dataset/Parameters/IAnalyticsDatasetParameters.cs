// Stand-in for the host application's analytics API: not the real product.
namespace Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.Dataset.AnalyticsDatasetParameters
{
    /// <summary>
    /// The parameters of an analytics dataset; one that the provider does not offer is null.
    /// </summary>
    public interface IAnalyticsDatasetParameters
    {
        IAnalyticsDwellTime DwellTime { get; }

        IAnalyticsElements Elements { get; }

        IAnalyticsAcquisitionMode AcquisitionMode { get; }

        IAnalyticsXRaySpacing XRaySpacing { get; }

        IAnalyticsGrainSize GrainSize { get; }

        IAnalyticsBseThreshold BseThreshold { get; }

        IAnalyticsProcessingRecipe ProcessingRecipe { get; }
    }
}
