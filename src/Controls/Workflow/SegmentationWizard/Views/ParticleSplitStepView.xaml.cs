namespace Maps.Analytics.Plugin.Controls.Workflow.SegmentationWizard.Views
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for ParticleSplitStepView.xaml
    /// </summary>
    public partial class ParticleSplitStepView : UserControl
    {
        /// <summary>
        /// Code-behind only loads the XAML; the logic lives in ParticleSplitStepViewModel.
        /// </summary>
        public ParticleSplitStepView()
        {
            this.InitializeComponent();
        }
    }
}
