using System.Windows.Controls;

namespace Maps.Analytics.Plugin.Controls.SetupTab
{
    /// <summary>
    /// Interaction logic for SetupTabView.xaml
    /// </summary>
    public partial class SetupTabView : UserControl
    {
        public SetupTabView()
        {
            // Loads the XAML-defined content; it has to run before the view is shown.
            InitializeComponent();
        }
    }
}
