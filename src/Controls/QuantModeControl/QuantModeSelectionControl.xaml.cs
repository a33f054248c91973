/*
 * Code-behind for the quantification mode selection view; its constructor only loads the XAML
 * layout, and the plugin supplies the DataContext.
 */
using System.Windows.Controls;

namespace Maps.Analytics.Plugin.Controls.QuantModeControl
{
    /// <summary>
    /// Interaction logic for QuantModeSelectionView.xaml
    /// </summary>
    public partial class QuantModeSelectionControl : UserControl
    {
        public QuantModeSelectionControl()
        {
            InitializeComponent();
        }
    }
}
