using System.Windows.Controls;

namespace Maps.Analytics.Plugin.Controls.SetupTab.MissingSetupParametersDialog
{
    /// <summary>
    /// Interaction logic for MissingSetupParametersView.xaml
    /// </summary>
    public partial class MissingSetupParametersView : UserControl
    {
        /// <summary>
        /// Dialog content for MissingSetupParametersViewModel, created through the view lookup
        /// registration.
        /// </summary>
        public MissingSetupParametersView()
        {
            InitializeComponent();
        }
    }
}
