/*
 * Code-behind for a WPF user control whose constructor only loads its XAML markup through
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace Maps.Analytics.Plugin.Controls.SetupTab.VeloxParameters
{
    public partial class VeloxParametersView : UserControl
    {
        public VeloxParametersView()
        {
            InitializeComponent();
        }
    }
}
