// Stand-in for the Velox analytics library: not the real product.
using System.ComponentModel;

namespace Maps.Analytics.Velox.Controls
{
    /// <summary>The quantification choice the Velox panel shows (WPF-free).</summary>
    public class QuantificationSelectionViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
