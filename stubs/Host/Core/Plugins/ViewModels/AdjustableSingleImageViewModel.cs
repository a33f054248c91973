// Stand-in for the host application's plug-in API: not the real product.
namespace Maps.Plugins.ViewModels
{
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Shows one of several versions of an image, with a threshold histogram.
    /// </summary>
    public class AdjustableSingleImageViewModel : ViewModelBase
    {
        private List<AdjustableSingleImage> images = new List<AdjustableSingleImage>();
        private AdjustableSingleImage currentImage;

        public HistogramViewModel ThresholdHistogramViewModel { get; } = new HistogramViewModel();

        public IReadOnlyList<AdjustableSingleImage> Images => images;

        /// <summary>
        /// The image shown: the first of the last update, or null before any.
        /// </summary>
        public AdjustableSingleImage CurrentImage
        {
            get => currentImage;
            set
            {
                currentImage = value;
                OnPropertyChanged(nameof(CurrentImage));
            }
        }

        public void UpdateImages(IEnumerable<AdjustableSingleImage> newImages)
        {
            images = newImages.ToList();
            OnPropertyChanged(nameof(Images));
            CurrentImage = images.FirstOrDefault();
        }

        protected override void OnDispose(bool disposing)
        {
            ThresholdHistogramViewModel.Dispose();
            base.OnDispose(disposing);
        }
    }
}
