/*
 * Tests the segmentation settings store over a new folder per test, named with a GUID in "N"
 * format (32 hex digits, no hyphens). CreateService builds another instance over the same folder,
 * configuration and dialog service, so a second instance stands for a later start that knows only
 * what was written to disk. The shared DialogService's Answer decides whether an existing name is
 * overwritten, and TearDown deletes the folder with everything in it.
 */
using System;
using System.IO;
using FluentAssertions;
using ImageProcessing.SampleSegmentation;
using Maps.Plugins.Interfaces.Services.DialogFactoryService.Dialogs.MessageDialog;
using Maps.Plugins.Services.Host;
using NUnit.Framework;

namespace Maps.Analytics.Plugin.Services.SegmentationSettingsFileHandlerService
{
    /// <summary>
    /// The settings store the segmentation wizard's last step saves through, built as
    /// AnalyticsPlugin builds it, over a temporary mineralogy folder.
    /// </summary>
    [TestFixture]
    public class SegmentationSettingsFileHandlerServiceTests
    {
        private string mineralogyDir;
        private DialogService dialogService;
        private SegmentationSettingsFileHandlerService service;

        [SetUp]
        public void SetUp()
        {
            mineralogyDir = Path.Combine(Path.GetTempPath(), "segset-" + Guid.NewGuid().ToString("N"));
            dialogService = new DialogService();
            service = CreateService();
        }

        [TearDown]
        public void TearDown()
        {
            Directory.Delete(mineralogyDir, true);
        }

        [Test]
        public void SaveSettings_NewName_WritesFileThatALaterStartReadsBack()
        {
            var settings = service.GetSettings("Default");
            settings.ParticleSplitterSettings.BackgroundThreshold = 80;

            service.SaveSettings("Fine", settings).Should().BeTrue();

            // Saved settings land in a SegmentationSettings subfolder, one file per name with an
            // .xml extension.
            File.Exists(Path.Combine(mineralogyDir, "SegmentationSettings", "Fine.xml")).Should().BeTrue();
            var restarted = CreateService();
            // BeEquivalentTo ignores order; the built-in Default is listed beside the saved names.
            restarted.AllSettingsNames.Should().BeEquivalentTo("Default", "Fine");
            restarted.GetSettings("Fine").ParticleSplitterSettings.BackgroundThreshold.Should().Be(80);
            // The name is accepted with or without its .xml extension.
            restarted.GetSettings("Fine.xml").ParticleSplitterSettings.BackgroundThreshold.Should().Be(80);
        }

        [Test]
        public void SaveSettings_ExistingName_OverwritesOnlyAfterYes()
        {
            var settings = service.GetSettings("Default");
            service.SaveSettings("Fine", settings);
            settings.ParticleSplitterSettings.BackgroundThreshold = 99;

            // With No, the save returns false and the file keeps the earlier value: 45, the
            // built-in threshold, not the 99 set in memory.
            dialogService.Answer = Result.No;
            service.SaveSettings("Fine", settings).Should().BeFalse();
            CreateService().GetSettings("Fine").ParticleSplitterSettings.BackgroundThreshold.Should().Be(45);

            // With Yes, the same call overwrites, and a new instance reads 99.
            dialogService.Answer = Result.Yes;
            service.SaveSettings("Fine", settings).Should().BeTrue();
            CreateService().GetSettings("Fine").ParticleSplitterSettings.BackgroundThreshold.Should().Be(99);
        }

        [Test]
        public void SaveSettings_NamedDefault_ALaterStartStillLoads()
        {
            // Saving under the built-in name succeeds, yet a later start lists Default only once.
            service.SaveSettings("Default", service.GetSettings("Default")).Should().BeTrue();

            CreateService().AllSettingsNames.Should().BeEquivalentTo("Default");
        }

        [Test]
        public void GetSettings_DefaultIsBuiltInAndUnknownOrEmptyNamesThrow()
        {
            var defaults = service.GetSettings("Default");
            defaults.ParticleSplitterSettings.BackgroundThreshold.Should().Be(45);
            defaults.GrainSegmentationSettings.BackgroundThreshold.Should().Be(45);

            Action unknown = () => service.GetSettings("Missing");
            // An unknown name throws FileNotFoundException, while an empty one throws
            // ArgumentNullException rather than being looked up.
            unknown.Should().Throw<FileNotFoundException>();
            Action empty = () => service.GetSettings("");
            empty.Should().Throw<ArgumentNullException>();
        }

        private SegmentationSettingsFileHandlerService CreateService()
        {
            // The same folder is passed to both the configuration provider and the service.
            return new SegmentationSettingsFileHandlerService(new SampleSegmentationSettingsFileHandler(), new ConfigurationProvider(mineralogyDir), dialogService, mineralogyDir);
        }
    }
}
