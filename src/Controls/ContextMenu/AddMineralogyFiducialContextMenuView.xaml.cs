/*
 * Code-behind for the context menu view used to add mineralogy fiducials; the constructor only
 * loads the component tree defined in markup.
 */
namespace Maps.Analytics.Plugin.Controls.ContextMenu
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for AddMineralogyFiducialContextMenuView.xaml
    /// </summary>
    public partial class AddMineralogyFiducialContextMenuView
    {
        public AddMineralogyFiducialContextMenuView()
        {
            InitializeComponent();
        }
    }
}
