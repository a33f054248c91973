/*
 * Tests the element-selection view model's toggle: an element is added if absent and removed if
 * present. Building the view model registers the dialog's view with the ViewLookupService found
 * through MapsServices, so that service is in the container before the view model is built.
 */
using Maps.Common.Services;
using Maps.Common.Services.ServiceContainer;
using Maps.Plugins.Services.Host;
using NUnit.Framework;

namespace Maps.Analytics.Plugin.Controls.ElementsTable
{
    /// <summary>
    /// The element dialog's view model. The dialog itself (ElementsParameterViewModel.SelectElements)
    /// names a WPF alignment, so it does not run under Mono.
    /// </summary>
    [TestFixture]
    public class SelectElementsViewModelTests
    {
        [Test]
        public void ToggleSelectionCommand_AddsAnElementOnceAndRemovesItOnTheSecondToggle()
        {
            var host = new ServiceContainer();
            var viewLookupService = new ViewLookupService();
            host.AddService(viewLookupService);
            MapsServices.SetLocationProvider(() => host);

            // Starts with Fe. Toggling Cu adds it and toggling Fe removes it, which leaves only
            // Cu.
            var viewModel = new SelectElementsViewModel { SelectedElements = { "Fe" } };
            viewModel.ToggleSelectionCommand.Execute("Cu");
            viewModel.ToggleSelectionCommand.Execute("Fe");

            CollectionAssert.AreEqual(new[] { "Cu" }, viewModel.SelectedElements);
            Assert.IsTrue(viewLookupService.Views.ContainsKey(typeof(SelectElementsViewModel)), "the dialog's view is registered for the view model");
        }
    }
}
