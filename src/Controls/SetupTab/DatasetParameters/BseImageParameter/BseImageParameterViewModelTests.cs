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

namespace Maps.Analytics.Plugin.Controls.SetupTab.DatasetParameters.BseImageParameter
{
    [TestFixture]
    public class BseImageParameterViewModelTests
    {
        private static IServiceContainer container;
        private static IPluginsServiceLocator locator;
        private SetupTabHost host;
        private IAnalyticsDataset dataset;

        public BseImageParameterViewModelTests()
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
        /// B6: the percentage is written as a fraction of the dataset's BSE threshold; with no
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
