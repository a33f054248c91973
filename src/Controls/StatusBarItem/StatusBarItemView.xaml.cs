/*
 * Code-behind for the status bar view; the constructor only loads its XAML layout.
 */
using System.Windows.Controls;

namespace Maps.Analytics.Plugin.Controls.StatusBarItem
{
    /// <summary>
    /// Interaction logic for StatusBarItemView.xaml
    /// </summary>
    public partial class StatusBarItemView : UserControl
    {
        public StatusBarItemView()
        {
            InitializeComponent();
        }
    }
}
