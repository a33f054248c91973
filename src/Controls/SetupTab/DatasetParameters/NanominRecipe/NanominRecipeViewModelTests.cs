using System.Linq;
using FluentAssertions;
using Maps.Analytics.Plugin.Common;
using Maps.Analytics.Plugin.Controls.SetupTab.VeloxParameters;
using Maps.Analytics.Plugin.Services;
using Maps.Common.Services;
using Maps.Common.Services.ServiceContainer;
using Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.Dataset;
using Maps.Plugins.Interfaces.Services.ServiceLocator;
using Maps.Plugins.Services.AnalyticsService;
using Maps.Plugins.Services.ServiceLocator;
using NUnit.Framework;

namespace Maps.Analytics.Plugin.Controls.SetupTab.DatasetParameters.NanominRecipe
{
    [TestFixture]
    public class NanominRecipeViewModelTests
    {
        private static IServiceContainer container;
        private static IPluginsServiceLocator locator;
        private SetupTabHost host;
        private IAnalyticsDataset dataset;

        public NanominRecipeViewModelTests()
        {
            MapsServices.SetLocationProvider(() => container);
            AnalyticsServices.SetLocationProvider(() => locator);
        }

        /// <summary>
        /// A Bruker tile set selected, with the mineralogy services the setup tab resolves.
        /// </summary>
        [SetUp]
        public void SetUp()
        {
            container = new ServiceContainer();
            locator = new ServiceLocator();
            host = new SetupTabHost(container);
            host.AddMineralogyServices();
            host.UseFdi(FdiType.Bruker);
            dataset = host.AddTileLayer("Tile set 1", select: true).GetAnalyticsDataset();
        }

        [TearDown]
        public void TearDown()
        {
            host.Dispose();
        }

        /// <summary>
        /// B7 behind the licence check: without the NanomineralReports option no recipe list is
        /// offered, while the chosen recipe still goes to the dataset's ProcessingRecipe.
        /// </summary>
        [Test]
        public void WithoutLicence_OffersNoRecipes_SelectedRecipeWritesTheDataset()
        {
            var viewModel = new NanominRecipeViewModel();
            viewModel.StartWatching(dataset);

            viewModel.SelectedRecipe = "Gold ore";

            viewModel.AvailableRecipes.Should().BeEmpty();
            dataset.DatasetParameters.ProcessingRecipe.Value.Should().Be("Gold ore");
            dataset.NanominProcessingRecipe.Should().Be("Gold ore");
        }
    }
}
