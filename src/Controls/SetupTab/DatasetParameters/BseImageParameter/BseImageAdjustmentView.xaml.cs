/*
 * Code-behind for the BSE image adjustment view; it only builds the XAML-defined control tree.
 */
using System.Windows.Controls;

namespace Maps.Analytics.Plugin.Controls.SetupTab.DatasetParameters.BseImageParameter
{
    /// <summary>
    /// Interaction logic for BseImageAdjustmentView.xaml
    /// </summary>
    public partial class BseImageAdjustmentView : UserControl
    {
        public BseImageAdjustmentView()
        {
            InitializeComponent();
        }
    }
}
