using System.Windows.Controls;

namespace Maps.Analytics.Plugin.Controls.SetupTab.MiningTags
{
    /// <summary>
    /// Interaction logic for MiningTagsView.xaml
    /// </summary>
    public partial class MiningTagsView : UserControl
    {
        public MiningTagsView()
        {
            InitializeComponent();
        }
    }
}
