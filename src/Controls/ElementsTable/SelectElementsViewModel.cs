/*
 * Tracks which elements the user has toggled in the element picker, as a plain list of names that
 * the view reads to restore its buttons. The static constructor registers the view factory with
 * the view lookup service before the first instance is created.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Input;
using Maps.Common.Services;
using Maps.Plugins.Interfaces;
using Maps.Plugins.Interfaces.Services.ViewLookupService;
using Maps.Plugins.ViewModels;

namespace Maps.Analytics.Plugin.Controls.ElementsTable
{
    public class SelectElementsViewModel : IViewModel
    {
        public ICommand ToggleSelectionCommand { get; set; }
        public List<string> SelectedElements = new List<string>();

        static SelectElementsViewModel()
        {
            // A static constructor runs once per application domain, so this mapping from the view
            // model type to a new SelectElementsView is registered once.
            MapsServices.GetService<IViewLookupService>().RegisterView<SelectElementsViewModel>(() => new SelectElementsView());
        }

        public SelectElementsViewModel()
        {
            ToggleSelectionCommand = new MapsCommand(ToggleSelection, "ToggleSelectionCommand");
        }

        /// <summary>
        /// The command parameter must be the element name string. Toggling the same name again
        /// removes it, so the list holds each name at most once.
        /// </summary>
        private void ToggleSelection(object elementObject)
        {
            var element = (string) elementObject;
            if (SelectedElements.Contains(element))
            {
                SelectedElements.Remove(element);
            }
            else
            {
                SelectedElements.Add(element);
            }
        }
    }
}
