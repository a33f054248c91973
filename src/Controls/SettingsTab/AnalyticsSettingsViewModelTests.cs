/*
 * Tests the settings-tab command that picks the mineralogy tile-set export folder, using the real
 * export service to check that a folder exists and can be written to. The directory prompt is
 * stubbed: the first answer is a folder that does not exist, later answers are the temp root, and
 * a further test answers with Cancel. A chosen folder only changes the settings model and marks it
 * dirty; the configuration service is not touched. SetUp creates a GUID-named root that TearDown
 * deletes along with the two location providers.
 */
using System;
using System.IO;
using FluentAssertions;
using Maps.Analytics.Plugin.Common.Settings;
using Maps.Analytics.Plugin.Services;
using Maps.Analytics.Plugin.Services.ConfigurationService;
using Maps.Analytics.Plugin.Services.MineralogyTileSetExportService;
using Maps.Common.Services;
using Maps.Common.Services.ServiceContainer;
using Maps.Licensing;
using Maps.Licensing.Interfaces;
using Maps.Plugins.Interfaces.Services;
using Maps.Plugins.Interfaces.Services.DialogFactoryService.Dialogs.MessageDialog;
using Maps.Plugins.Interfaces.Services.DialogService;
using Maps.Plugins.Services.Host;
using Maps.Plugins.Services.ServiceLocator;
using NUnit.Framework;
using Rhino.Mocks;
using SystemWrapper.IO;

namespace Maps.Analytics.Plugin.Controls.SettingsTab
{
    /// <summary>
    /// Picking the mineralogy export location from the settings tab with the real export
    /// service (existence and write check) built as AnalyticsPlugin builds it.
    /// </summary>
    [TestFixture]
    public class AnalyticsSettingsViewModelTests
    {
        /// <summary>
        /// Created in SetUp, so it exists and can be written to; this makes it the folder that
        /// passes the export service's checks.
        /// </summary>
        private string root;
        private IDialogService dialogService;
        private AnalyticsSettings settings;
        private AnalyticsSettingsViewModel viewModel;

        [SetUp]
        public void SetUp()
        {
            root = Path.Combine(Path.GetTempPath(), "export-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(root);
            var locator = new ServiceLocator();
            var container = new ServiceContainer();
            AnalyticsServices.SetLocationProvider(() => locator);
            MapsServices.SetLocationProvider(() => container);
            dialogService = MockRepository.GenerateStub<IDialogService>();
            AnalyticsServices.Register<ILicenseService>(() => new LicenseService());
            AnalyticsServices.Register<IConfigurationProvider>(() => new ConfigurationProvider(root));
            AnalyticsServices.Register<IConfigurationService>(() => new ConfigurationService());
            AnalyticsServices.Register<IDialogService>(() => dialogService);
            // Built as the plug-in builds it: a directory wrapper, the configuration service
            // resolved from this test's locator, and a write-access checker.
            AnalyticsServices.Register<IMineralogyTileSetExportService>(() => new MineralogyTileSetExportService(new DirectoryWrap(),
                AnalyticsServices.Get<IConfigurationService>(), new WriteAccessChecker()));

            settings = new AnalyticsSettings();
            viewModel = new AnalyticsSettingsViewModel(settings);
        }

        [TearDown]
        public void TearDown()
        {
            AnalyticsServices.SetLocationProvider(null);
            MapsServices.SetLocationProvider(null);
            Directory.Delete(root, true);
        }

        [Test]
        public void SelectExportLocation_MissingFolderThenWritableOne_WarnsOnceAndKeepsTheWritableOne()
        {
            var missing = Path.Combine(root, "missing");
            // Repeat.Once makes only the first prompt return the missing folder; every later
            // prompt falls through to the next stub and returns root. After the warning the
            // command prompts again until it gets a folder that passes.
            dialogService.Stub(d => d.PromptForDirectory(null, null, true, Environment.SpecialFolder.MyComputer)).IgnoreArguments()
                .Return(new DirectoryPromptResults(Result.Ok, missing)).Repeat.Once();
            dialogService.Stub(d => d.PromptForDirectory(null, null, true, Environment.SpecialFolder.MyComputer)).IgnoreArguments()
                .Return(new DirectoryPromptResults(Result.Ok, root));

            viewModel.SelectMineralogyTileSetExportLocationCommand.Execute(null);

            // Exactly one warning, naming the missing path: the missing folder fails once and root
            // is accepted on the next prompt.
            var warnings = dialogService.GetArgumentsForCallsMadeOn(d => d.ShowMessage(null, null, ButtonPreset.Ok, DialogIcon.Warning));
            warnings.Should().HaveCount(1);
            ((string)warnings[0][1]).Should().Contain(missing);
            viewModel.MineralogyTileSetExportLocation.Should().Be(root);
            // The chosen folder only reaches the settings model and marks it dirty.
            settings.IsDirty.Should().BeTrue();
            // Not applied yet: the configuration keeps its location until Apply.
            AnalyticsServices.Get<IConfigurationService>().Configuration.MineralogyTileSetExportLocation.Should().NotBe(root);
        }

        [Test]
        public void SelectExportLocation_Cancelled_LeavesLocationUnchanged()
        {
            // Set on the model first, so the test can tell whether a cancelled prompt changes the
            // location.
            settings.MineralogyTileSetExportLocation = "previous";
            // Cancel is returned together with a real folder; the command must ignore the path and
            // keep "previous".
            dialogService.Stub(d => d.PromptForDirectory(null, null, true, Environment.SpecialFolder.MyComputer)).IgnoreArguments()
                .Return(new DirectoryPromptResults(Result.Cancel, root));

            viewModel.SelectMineralogyTileSetExportLocationCommand.Execute(null);

            viewModel.MineralogyTileSetExportLocation.Should().Be("previous");
        }
    }
}
