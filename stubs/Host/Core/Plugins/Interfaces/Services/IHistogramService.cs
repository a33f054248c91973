// Stand-in for the host application's plug-in API: not the real product.
namespace Maps.Plugins.Interfaces.Services
{
    using Maps.Plugins.ViewModels;

    /// <summary>
    /// Creates histogram view models for images.
    /// </summary>
    public interface IHistogramService
    {
        /// <param name="image">The image (a WPF ImageSource or a System.Drawing.Bitmap; object keeps this API WPF-free).</param>
        Histogram CreateHistogram(object image);
    }
}
