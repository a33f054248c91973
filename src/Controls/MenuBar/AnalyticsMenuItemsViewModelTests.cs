/*
 * Tests the menu-bar mineralogy CSV import command with a stubbed import service and a stubbed
 * dialog service. Whether the command can run depends on two things: the host's current analytics
 * provider, reached through the MapsServices container, and the FDI type in the configuration
 * service. Execute prompts for a file, runs the import off the calling thread and reports a failed
 * result as a warning. The test therefore waits on an event that the warning stub sets before it
 * checks any calls.
 */
using System;
using System.IO;
using System.Threading;
using FluentAssertions;
using Maps.Analytics.Plugin.Common;
using Maps.Analytics.Plugin.Common.Settings;
using Maps.Analytics.Plugin.Services;
using Maps.Analytics.Plugin.Services.ConfigurationService;
using Maps.Analytics.Plugin.Services.FdiService;
using Maps.Analytics.Plugin.Services.MineralogyCsvImportService;
using Maps.Common.Services;
using Maps.Common.Services.ServiceContainer;
using Maps.Plugins.Interfaces.Services;
using Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider;
using Maps.Plugins.Interfaces.Services.DialogFactoryService.Dialogs.MessageDialog;
using Maps.Plugins.Interfaces.Services.DialogService;
using Maps.Plugins.Services.AnalyticsService;
using Maps.Plugins.Services.Host;
using Maps.Plugins.Services.ServiceLocator;
using NUnit.Framework;
using Rhino.Mocks;

namespace Maps.Analytics.Plugin.Controls.MenuBar
{
    /// <summary>
    /// The menu-bar import command: prompt, background import under a progress dialog,
    /// failure dialog. The import service it is handed is a stub here; the import itself is
    /// tested in MineralogyCsvImportServiceTests.
    /// </summary>
    [TestFixture]
    public class AnalyticsMenuItemsViewModelTests
    {
        /// <summary>
        /// Stubs whose recorded calls the test reads back after Execute.
        /// </summary>
        private IMineralogyCsvImportService importService;
        private IDialogService dialogService;
        private AnalyticsMenuItemsViewModel viewModel;
        /// <summary>
        /// The host's analytics service; the test gives it a provider to make the command
        /// available.
        /// </summary>
        private HostAnalyticsService analyticsService;

        [SetUp]
        public void SetUp()
        {
            var locator = new ServiceLocator();
            var container = new ServiceContainer();
            AnalyticsServices.SetLocationProvider(() => locator);
            MapsServices.SetLocationProvider(() => container);
            analyticsService = new HostAnalyticsService();
            container.AddService(analyticsService);
            AnalyticsServices.Register<IConfigurationProvider>(() => new ConfigurationProvider(Path.GetTempPath()));
            AnalyticsServices.Register<IConfigurationService>(() => new ConfigurationService());

            importService = MockRepository.GenerateStub<IMineralogyCsvImportService>();
            dialogService = MockRepository.GenerateStub<IDialogService>();
            // Every open-file prompt, whatever its arguments, returns Ok with
            // templates/survey.csv. The last check proves this path is what the import receives.
            dialogService.Stub(d => d.PromptForOpenFile(null, null, null, null, null)).IgnoreArguments()
                .Return(new FilePromptResults(Result.Ok, Path.Combine("templates", "survey.csv")));
            // The stub dialog service handles prompts and messages; a host DialogService is passed
            // as the second dialog service.
            viewModel = new AnalyticsMenuItemsViewModel(importService, dialogService, new DialogService(), new AnalyticsSettings());
        }

        [TearDown]
        public void TearDown()
        {
            AnalyticsServices.SetLocationProvider(null);
            MapsServices.SetLocationProvider(null);
        }

        [Test]
        public void ImportMineralogyCsvCommand_ImportFails_ShowsTheValidationMessageAndIsOnlyOfferedForBruker()
        {
            // With no provider set in the host service, the command is refused.
            viewModel.ImportMineralogyCsvCommand.CanExecute(null).Should().BeFalse();
            // The provider the host holds serves a Bruker FDI.
            var fdiService = MockRepository.GenerateStub<IFdiService>();
            // The provider's service is an FDI service whose Fdi is not null. Together with
            // SelectedFdi = Bruker in the configuration, this is what makes CanExecute true.
            fdiService.Stub(f => f.Fdi).Return(MockRepository.GenerateStub<Fdi.Interface.IFdi>());
            var provider = MockRepository.GenerateStub<IAnalyticsProvider>();
            provider.Stub(p => p.ProviderService).Return(fdiService);
            analyticsService.SetAnalyticsProvider(provider);
            AnalyticsServices.Get<IConfigurationService>().Configuration.SelectedFdi = FdiType.Bruker;
            viewModel.ImportMineralogyCsvCommand.CanExecute(null).Should().BeTrue();

            importService.Stub(s => s.CreateTileSetsFromCsv(null, null, null)).IgnoreArguments()
                .Return(new MineralogyCsvImportResult(false, "Errors in Row 1:\n\tbad"));
            // The import runs in the background, so ShowMessage is signalled through this event.
            // Wait returns false after 10 s with no warning, which fails the test.
            var shown = new ManualResetEventSlim();
            dialogService.Stub(d => d.ShowMessage(null, null, ButtonPreset.Ok, DialogIcon.Warning)).IgnoreArguments()
                .WhenCalled(_ => shown.Set()).Return(Result.Ok);

            viewModel.ImportMineralogyCsvCommand.Execute(null);

            shown.Wait(TimeSpan.FromSeconds(10)).Should().BeTrue();
            // Recorded ShowMessage arguments: the first index picks the call, the second the
            // parameter, so [0][0] is the title and [0][1] the text.
            var message = dialogService.GetArgumentsForCallsMadeOn(d => d.ShowMessage(null, null, ButtonPreset.Ok, DialogIcon.Warning));
            message[0][0].Should().Be("Import Failed");
            ((string)message[0][1]).Should().Contain("Errors in Row 1:\n\tbad");
            // The first argument of the first import call must be the path the prompt returned.
            importService.GetArgumentsForCallsMadeOn(s => s.CreateTileSetsFromCsv(null, null, null))[0][0]
                .Should().Be(Path.Combine("templates", "survey.csv"));
        }
    }
}
