// Stand-in for the host application's plug-in API: not the real product.
namespace Maps.Plugins.ViewModels
{
    using System;

    /// <summary>
    /// A histogram with a lower grey-level threshold (GrayMin) the user drags.
    /// </summary>
    public class HistogramViewModel : ViewModelBase
    {
        private double grayMin;
        private Histogram histogram;
        private bool middleHistogramPercentageVisible = true;

        public event EventHandler GrayMinChanged;

        /// <summary>
        /// The highest grey level (8-bit images).
        /// </summary>
        public double RangeMax => 255;

        public double GrayMin
        {
            get => grayMin;
            set
            {
                var clamped = Math.Max(0, Math.Min(RangeMax, value));
                if (clamped == grayMin)
                {
                    return;
                }

                grayMin = clamped;
                OnPropertyChanged(nameof(GrayMin));
                GrayMinChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public Histogram Histogram
        {
            get => histogram;
            set
            {
                histogram = value;
                OnPropertyChanged(nameof(Histogram));
            }
        }

        public bool MiddleHistogramPercentageVisible
        {
            get => middleHistogramPercentageVisible;
            set
            {
                middleHistogramPercentageVisible = value;
                OnPropertyChanged(nameof(MiddleHistogramPercentageVisible));
            }
        }

        public void UpdateHistogram(Histogram newHistogram)
        {
            Histogram = newHistogram;
        }
    }
}
