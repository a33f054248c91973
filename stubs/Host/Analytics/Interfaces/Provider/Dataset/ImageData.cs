// Stand-in for the host application's analytics API: not the real product.
using System.Drawing;

namespace Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.Dataset
{
    /// <summary>
    /// Pixels held as a bitmap.
    /// </summary>
    public class ImageData
    {
        private readonly Bitmap bitmap;

        /// <summary>A copy, so the caller may change or dispose it.</summary>
        public Bitmap ToBitmap()
        {
            return new Bitmap(bitmap);
        }
    }
}
