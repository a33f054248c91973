using System;
using FluentAssertions;
using Maps.Analytics.Plugin.Controls.SetupTab.VeloxParameters;
using Maps.Analytics.Plugin.Services;
using Maps.Plugins.Interfaces.Services;
using Maps.Plugins.Services.AnalyticsService;
using Maps.Plugins.Services.Host;
using NUnit.Framework;

namespace Maps.Analytics.Plugin.Controls.SetupTab.DatasetParameters.BseImageParameter
{
    [TestFixture]
    public class BseImageParameterViewModelTests : BrukerTileSetFixture
    {
        /// <summary>
        /// The percentage is written as a fraction of the dataset's BSE threshold; with no
        /// calibration for the tile set's imaging settings and no Nanomin connection, the tooltip
        /// asks for the connection first.
        /// </summary>
        [Test]
        public void BsePercentage_WritesTheThresholdFraction_AndCalibrationStateIsShown()
        {
            var viewModel = new BseImageParameterViewModel();
            viewModel.StartWatching(dataset.DatasetParameters.BseThreshold);

            viewModel.BsePercentage = new Fei.Types.Percentage(35);

            dataset.DatasetParameters.BseThreshold.Value.Should().BeApproximately(0.35, 1e-9);
            viewModel.BseCalibrationExists.Should().BeFalse();
            viewModel.CalibrationWarningIconToolTip.Should().Contain("Nanomin service");
        }

        /// <summary>
        /// After the setup tab moved the view model on to another tile set and it was disposed,
        /// a change of the first tile set's resolution no longer reaches it.
        /// </summary>
        [Test]
        public void Dispose_AfterTheSelectionMovedOn_LeavesNoHandlerOnTheFirstTileSet()
        {
            var selection = (SelectionService)AnalyticsServices.Get<ISelectionService>();
            var first = (TileLayer)selection.CurrentLayer;
            var viewModel = new BseImageParameterViewModel();
            viewModel.StartWatching(dataset.DatasetParameters.BseThreshold);
            var second = new TileLayer("Tile set 2", first.PluginGuid);
            selection.SelectLayer(second);
            viewModel.StartWatching(second.GetAnalyticsDataset().DatasetParameters.BseThreshold);
            viewModel.Dispose();

            Action changeResolution = () => first.TilePixelWidth = 512;

            changeResolution.Should().NotThrow();
        }
    }
}
