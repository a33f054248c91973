// Stand-in for the host application's analytics API: not the real product.
namespace Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.Dataset
{
    /// <summary>
    /// The unprocessed pixels of an <see cref="ImageInfo"/>.
    /// </summary>
    public class RawImage
    {
        public ImageData Image { get; }
    }
}
