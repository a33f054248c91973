/*
 * Code-behind for the BSE threshold step view; it only loads the XAML-defined layout through
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace Maps.Analytics.Plugin.Controls.Workflow.SegmentationWizard.Views
{
    /// <summary>
    /// Interaction logic for BseThresholdStepView.xaml
    /// </summary>
    public partial class BseThresholdStepView : UserControl
    {
        public BseThresholdStepView()
        {
            InitializeComponent();
        }
    }
}
