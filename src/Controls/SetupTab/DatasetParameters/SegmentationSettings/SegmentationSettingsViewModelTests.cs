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

namespace Maps.Analytics.Plugin.Controls.SetupTab.DatasetParameters.SegmentationSettings
{
    [TestFixture]
    public class SegmentationSettingsViewModelTests
    {
        private static IServiceContainer container;
        private static IPluginsServiceLocator locator;
        private SetupTabHost host;
        private IAnalyticsDataset dataset;

        public SegmentationSettingsViewModelTests()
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
        /// B8: reading the selection gives a tile set without settings the first available ones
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
