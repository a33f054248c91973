namespace Maps.Analytics.Plugin.Controls.Workflow.SegmentationWizard.Views
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for SaveSettingsStepView.xaml
    /// </summary>
    public partial class SaveSettingsStepView : UserControl
    {
        /// <summary>
        /// Code-behind only loads the XAML; the logic lives in SaveSettingsStepViewModel.
        /// </summary>
        public SaveSettingsStepView()
        {
            this.InitializeComponent();
        }
    }
}
