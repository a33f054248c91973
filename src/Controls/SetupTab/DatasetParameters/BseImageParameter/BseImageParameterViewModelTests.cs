using FluentAssertions;
using Maps.Analytics.Plugin.Controls.SetupTab.VeloxParameters;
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
    }
}
