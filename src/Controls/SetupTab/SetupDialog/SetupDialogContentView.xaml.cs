/*
 * Code-behind for the setup dialog's content; it only loads the layout defined in XAML.
 */
using System.Windows.Controls;

namespace Maps.Analytics.Plugin.Controls.SetupTab.SetupDialog
{
    /// <summary>
    /// Interaction logic for SetupDialogContentView.xaml
    /// </summary>
    public partial class SetupDialogContentView : UserControl
    {
        public SetupDialogContentView()
        {
            InitializeComponent();
        }
    }
}
