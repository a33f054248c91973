/*
 * Code-behind for the BSE calibration workflow step view; it only loads its markup component.
 */
namespace Maps.Analytics.Plugin.Controls.Workflow
{
    using System.Windows.Controls;

    using Maps.Plugins.Interfaces.Services;

    public partial class BseCalibrationWorkflowStepView : UserControl
    {
        public BseCalibrationWorkflowStepView()
        {
            InitializeComponent();
        }
    }
}
