/*
 * Code-behind for the analytics settings view; its constructor only loads the layout defined in
 * XAML.
 */
using System.Windows.Controls;

namespace Maps.Analytics.Plugin.Controls.SettingsTab
{
    /// <summary>
    /// Interaction logic for AnalyticsSettingsView.xaml
    /// </summary>
    public partial class AnalyticsSettingsView : UserControl
    {
        public AnalyticsSettingsView()
        {
            InitializeComponent();
        }
    }
}
