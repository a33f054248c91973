// Stand-in for the host application's analytics API: not the real product.
namespace Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.Dataset
{
    /// <summary>
    /// An image the host took of a tile: where it is saved, and its pixels.
    /// </summary>
    public class ImageInfo
    {
        public string ImagePath { get; set; }

        public RawImage RawImage { get; set; }
    }
}
