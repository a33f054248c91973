// Stand-in for the host application's analytics API: not the real product.
namespace Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.Dataset
{
    /// <summary>
    /// An extra file that came with an image result.
    /// </summary>
    public interface IResultFile
    {
        string Name { get; }
    }
}
