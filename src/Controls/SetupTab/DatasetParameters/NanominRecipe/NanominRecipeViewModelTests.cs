using FluentAssertions;
using Maps.Analytics.Plugin.Controls.SetupTab.VeloxParameters;
using NUnit.Framework;

namespace Maps.Analytics.Plugin.Controls.SetupTab.DatasetParameters.NanominRecipe
{
    [TestFixture]
    public class NanominRecipeViewModelTests : BrukerTileSetFixture
    {
        /// <summary>
        /// Behind the licence check: without the NanomineralReports option no recipe list is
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
