/*
 * Code-behind for a WPF user control whose constructor only loads the layout defined in its XAML.
 */
using System.Windows.Controls;

namespace Maps.Analytics.Plugin.Controls.SetupTab.DatasetParameters.BseImageParameter
{
    /// <summary>
    /// Interaction logic for BseImageParameterView.xaml
    /// </summary>
    public partial class BseImageParameterView : UserControl
    {
        public BseImageParameterView()
        {
            InitializeComponent();
        }
    }
}
