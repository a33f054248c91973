// Stand-in for the host application's analytics API: not the real product.
namespace Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.Dataset
{
    /// <summary>
    /// Acquisition state of an analytics dataset.
    /// </summary>
    public enum AcquisitionState
    {
        None,
        Idle,
        Initializing,
        Acquiring,
        Processing,
        Stopping,
        Stopped,
        Cancelled,
        Finished,
        Error
    }
}
