using System.Windows;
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

        /// <summary>
        /// When a tag's box loses focus, its value is written and kept as a suggestion.
        /// </summary>
        private void TagLostFocus(object sender, RoutedEventArgs e)
        {
            var box = (ComboBox)sender;
            box.GetBindingExpression(ComboBox.TextProperty)?.UpdateSource();
            (box.DataContext as MiningTagViewModelBase)?.SaveTagAsSuggestion();
        }
    }
}
