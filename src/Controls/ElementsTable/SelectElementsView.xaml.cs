/*
 * Shows the element toggle buttons. Whenever a SelectElementsViewModel becomes the data context,
 * it re-checks the buttons for elements already in that view model's SelectedElements list.
 * Buttons are matched to element names through their string content.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Maps.Common.Services;
using Maps.Plugins.Interfaces.Services.ViewLookupService;

namespace Maps.Analytics.Plugin.Controls.ElementsTable
{

    /// <summary>
    /// Interaction logic for SelectElementsView.xaml
    /// </summary>
    public partial class SelectElementsView : UserControl
    {
        public SelectElementsView()
        {
            InitializeComponent();

            // Restoring happens on DataContextChanged rather than in the constructor, because the
            // view model, and with it the previous selection, arrives after construction.
            this.DataContextChanged += (sender, args) =>
            {
                var viewModel = DataContext as SelectElementsViewModel;
                if (viewModel != null)
                {
                    RestoreButtons(viewModel.SelectedElements);
                }
            };
        }

        private void RestoreButtons(List<string> previousElements)
        {
            // Keyed by button content, so two enabled buttons with the same content would make Add
            // throw.
            var buttons = new Dictionary<string, ToggleButton>();
            foreach (var child in containingGrid.Children)
            {
                var toggleButton = child as ToggleButton;
                // Disabled buttons are left out, so a previously selected element whose button is
                // disabled is not found.
                if (toggleButton != null && toggleButton.IsEnabled)
                {
                    buttons.Add((string)toggleButton.Content, toggleButton);
                }
            }
            foreach (var previousElement in previousElements)
            {
                // Every previous element must have an enabled button with matching content;
                // otherwise the dictionary lookup throws.
                buttons[previousElement].IsChecked = true;
            }
        }
    }
}
