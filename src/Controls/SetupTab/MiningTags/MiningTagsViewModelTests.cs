using System;
using System.Globalization;
using FluentAssertions;
using Maps.Analytics.Plugin.Common;
using Maps.Analytics.Plugin.Controls.SetupTab.VeloxParameters;
using Maps.Analytics.Plugin.Services;
using Maps.Analytics.Plugin.Services.AnalyticsLayerDataService;
using Maps.Analytics.Plugin.Services.MiningTagSuggestionService;
using Maps.Common.Services;
using Maps.Common.Services.ServiceContainer;
using Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.TileLayer.LayerData;
using Maps.Plugins.Interfaces.Services.ServiceLocator;
using Maps.Plugins.Services.ServiceLocator;
using Maps.Plugins.ViewModels;
using NUnit.Framework;

namespace Maps.Analytics.Plugin.Controls.SetupTab.MiningTags
{
    [TestFixture]
    public class MiningTagsViewModelTests
    {
        private static IServiceContainer container;
        private static IPluginsServiceLocator locator;
        private SetupTabHost host;
        private IAnalyticsLayerData layerData;
        private MiningTagsViewModel viewModel;

        public MiningTagsViewModelTests()
        {
            MapsServices.SetLocationProvider(() => container);
            AnalyticsServices.SetLocationProvider(() => locator);
        }

        [SetUp]
        public void SetUp()
        {
            container = new ServiceContainer();
            locator = new ServiceLocator();
            host = new SetupTabHost(container);
            host.AddMineralogyServices();
            var layer = host.AddTileLayer("Tile set 1", select: true);
            var layerDataService = AnalyticsServices.Get<IAnalyticsLayerDataService>();
            layerData = layerDataService.GetLayerData(layer) ?? layerDataService.CreateLayerData(layer);
            viewModel = new MiningTagsViewModel();
            viewModel.StartWatching(layerData);
        }

        [TearDown]
        public void TearDown()
        {
            host.Dispose();
        }

        /// <summary>
        /// A tag VM writes valid values to the layer data; an invalid one is refused with a
        /// ValidationException and listed in ValidationErrors until a valid value replaces it.
        /// </summary>
        [Test]
        public void TagValues_AreWrittenToTheLayerData_InvalidOnesRefusedAndListed()
        {
            viewModel.SurveyNameTagVM.TagValue = "North pit";
            Action negativeWeight = () => viewModel.SampleWeightTagVM.TagValue = "-1";

            negativeWeight.Should().Throw<ValidationException>();
            layerData.SurveyName.Should().Be("North pit");
            layerData.ValidationErrors.Should().Contain(MiningTag.SampleWeight.ToString());

            viewModel.SampleWeightTagVM.TagValue = "2";

            layerData.SampleWeight.Should().Be(2);
            layerData.ValidationErrors.Should().NotContain(MiningTag.SampleWeight.ToString());
        }

        /// <summary>
        /// The weight is shown in the invariant culture, and the shown text is read back as the
        /// same weight under a locale with a comma decimal separator; a comma is refused there
        /// rather than read as a thousands separator.
        /// </summary>
        [Test]
        public void SampleWeight_ShownText_IsReadBackUnderACommaDecimalLocale()
        {
            var culture = CultureInfo.CurrentCulture;
            try
            {
                CultureInfo.CurrentCulture = new CultureInfo("de-DE");
                layerData.SampleWeight = 2.5;

                viewModel.SampleWeightTagVM.TagValue = viewModel.SampleWeightTagVM.TagValue;

                layerData.SampleWeight.Should().Be(2.5);
                Action commaWeight = () => viewModel.SampleWeightTagVM.TagValue = "2,5";

                commaWeight.Should().Throw<ValidationException>();
                layerData.SampleWeight.Should().Be(2.5);
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        /// <summary>
        /// Suggestions are written to MiningTags.xml when the project is saved, and the next
        /// session's tag VM offers them filtered by what is typed, ignoring case.
        /// </summary>
        [Test]
        public void SuggestionsSavedWithTheProject_AreOfferedFilteredInTheNextSession()
        {
            var suggestions = AnalyticsServices.Get<IMiningTagSuggestionService>();
            suggestions.AddTagSuggestion(MiningTag.Survey, "North pit");
            suggestions.AddTagSuggestion(MiningTag.Survey, "South pit");
            suggestions.AddTagSuggestion(MiningTag.Sample, "North core");
            host.Application.SaveProject();

            AnalyticsServices.Register<IMiningTagSuggestionService>(() => new MiningTagSuggestionService());
            var survey = new SurveyNameTagVM(layerData);
            survey.Suggestions.Should().Equal("North pit", "South pit");
            survey.TagValue = "NORTH";

            survey.Suggestions.Should().Equal("North pit");
        }
    }
}
