/*
 * Code-behind for a WPF user control whose constructor only loads the control's XAML markup
 * through InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace Maps.Analytics.Plugin.Controls.SetupTab.DatasetParameters.AcquisitionMode
{
    /// <summary>
    /// Interaction logic for AcquisitionModeParameterView.xaml
    /// </summary>
    public partial class AcquisitionModeParameterView : UserControl
    {
        public AcquisitionModeParameterView()
        {
            InitializeComponent();
        }
    }
}
