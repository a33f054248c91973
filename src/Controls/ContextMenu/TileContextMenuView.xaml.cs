/*
 * Code-behind for the tile context menu view; the constructor only loads the component tree
 * defined in markup.
 */
namespace Maps.Analytics.Plugin.Controls.ContextMenu
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for TileContextMenuView.xaml
    /// </summary>
    public partial class TileContextMenuView
    {
        public TileContextMenuView()
        {
            this.InitializeComponent();
        }
    }
}
