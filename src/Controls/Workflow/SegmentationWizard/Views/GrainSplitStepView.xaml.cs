namespace Maps.Analytics.Plugin.Controls.Workflow.SegmentationWizard.Views
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for GrainSplitStepView.xaml
    /// </summary>
    public partial class GrainSplitStepView : UserControl
    {
        /// <summary>
        /// Code-behind only loads the XAML; the logic lives in GrainSplitStepViewModel.
        /// </summary>
        public GrainSplitStepView()
        {
            this.InitializeComponent();
        }
    }
}
