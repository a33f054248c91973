// Stand-in for the host application's services (in memory, for an example host and tests): not the real product.
namespace Maps.Plugins.Services.Host
{
    using System.Drawing;
    using Maps.Plugins.Interfaces.Services;
    using Maps.Plugins.ViewModels;

    /// <summary>
    /// Grey-level histograms of System.Drawing bitmaps or image files; other images (WPF) give an
    /// empty histogram, as the stand-in host reads no WPF image.
    /// </summary>
    public class HistogramService : IHistogramService
    {
        public Histogram CreateHistogram(object image)
        {
            var counts = new long[256];
            if (image is string path)
            {
                using (var bitmap = new Bitmap(path))
                {
                    Count(bitmap, counts);
                }
            }
            else if (image is Bitmap bitmap)
            {
                Count(bitmap, counts);
            }

            return new Histogram(counts);
        }

        private static void Count(Bitmap bitmap, long[] counts)
        {
            for (var y = 0; y < bitmap.Height; y++)
            {
                for (var x = 0; x < bitmap.Width; x++)
                {
                    var c = bitmap.GetPixel(x, y);
                    counts[(c.R * 299 + c.G * 587 + c.B * 114) / 1000]++;
                }
            }
        }
    }
}
