using System.Linq;
using FluentAssertions;
using Maps.Analytics.Plugin.Controls.SetupTab.VeloxParameters;
using Maps.Analytics.Plugin.Services;
using Maps.Common.PerseusBase;
using Maps.Plugins.Interfaces.Services;
using NUnit.Framework;
using Rhino.Mocks;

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

        /// <summary>
        /// With the job director ready, the wizard can start only once a dataset is watched.
        /// </summary>
        [Test]
        public void StartWizardCommand_JobDirectorReady_NeedsAWatchedDataset()
        {
            var jobDirector = MockRepository.GenerateStub<IAcquisitionJobDirector>();
            jobDirector.Stub(j => j.State).Return(JobState.Ready);
            AnalyticsServices.Register<IAcquisitionJobDirector>(() => jobDirector);
            var viewModel = new SegmentationSettingsViewModel();

            viewModel.StartSegmentationWizardWorkflowCommand.CanExecute(null).Should().BeFalse();
            viewModel.StartWatching(dataset);
            viewModel.StartSegmentationWizardWorkflowCommand.CanExecute(null).Should().BeTrue();
        }
    }
}
