// Stand-in for the Velox analytics library: not the real product.
using System.Collections.Generic;
using System.ComponentModel;

namespace Maps.Analytics.Velox.Controls
{
    /// <summary>The quantification choice the Velox panel shows (WPF-free).</summary>
    public class QuantificationSelectionViewModel : INotifyPropertyChanged
    {
        private string selectedQuantification = "None";

        public event PropertyChangedEventHandler PropertyChanged;

        public IList<string> Quantifications { get; } = new List<string> { "None", "Cliff-Lorimer", "Zeta factor" };

        public string SelectedQuantification
        {
            get => selectedQuantification;
            set
            {
                selectedQuantification = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SelectedQuantification)));
            }
        }
    }
}
