using System.Linq;
using FluentAssertions;
using Maps.Analytics.Plugin.Controls.SetupTab.VeloxParameters;
using NUnit.Framework;

namespace Maps.Analytics.Plugin.Controls.SetupTab.DatasetParameters.SegmentationSettings
{
    [TestFixture]
    public class SegmentationSettingsViewModelTests : BrukerTileSetFixture
    {
        /// <summary>
        /// Reading the selection gives a tile set without settings the first available ones
        /// and writes that name to its dataset; choosing other settings writes their name.
        /// </summary>
        [Test]
        public void SelectedSettings_DefaultsToTheFirstSettingsAndWritesTheDataset()
        {
            var viewModel = new SegmentationSettingsViewModel();
            viewModel.StartWatching(dataset);

            viewModel.SelectedSettings.Should().Be(viewModel.AvailableSettings.First());
            dataset.SegmentationSettingsName.Should().Be(viewModel.AvailableSettings.First());

            viewModel.SelectedSettings = "Coarse ore";

            dataset.SegmentationSettingsName.Should().Be("Coarse ore");
        }
    }
}
