/*
 * Tests the Analytics settings model against the plug-in's own services, resolved through
 * AnalyticsServices, while the host's analytics service sits in the MapsServices container. Each
 * test gets a new locator, a new container and a GUID-named configuration root, so nothing one
 * test stores is read by another. SetUp imports the settings once. The tests then change values,
 * call Apply, and check three things: which provider the host's analytics service holds, what the
 * Velox service has connected, and what the configuration provider has stored. TearDown clears
 * both location providers.
 */
using System;
using System.IO;
using FluentAssertions;
using Maps.Analytics.Plugin.PublicServices.AnalyticsProvider;
using Maps.Analytics.Plugin.Services;
using Maps.Analytics.Plugin.Services.ConfigurationService;
using Maps.Analytics.Plugin.Services.FdiLoggerService;
using Maps.Analytics.Plugin.Services.FdiService;
using Maps.Analytics.Plugin.Services.VeloxService;
using Maps.Common.Services;
using Maps.Common.Services.ServiceContainer;
using Maps.Licensing;
using Maps.Licensing.Interfaces;
using Maps.Plugins.Interfaces.Services;
using Maps.Plugins.Interfaces.Services.AnalyticsService;
using Maps.Plugins.Interfaces.Services.DialogService;
using Maps.Plugins.Services.AnalyticsService;
using Maps.Plugins.Services.Host;
using Maps.Plugins.Services.ServiceLocator;
using Maps.Plugins.Services.Services.AutomationStateService;
using NUnit.Framework;

namespace Maps.Analytics.Plugin.Common.Settings
{
    /// <summary>
    /// The Analytics settings tab's model over the real FDI, Velox and configuration services,
    /// registered as AnalyticsPlugin.RegisterServices registers them. The stand-in host runs as an
    /// automation run, so the simulator is offered; it holds no licence, so Bruker and Velox are not
    /// (the simulator itself cannot be created under Mono: its settings window is WPF).
    /// </summary>
    [TestFixture]
    public class AnalyticsSettingsTests
    {
        /// <summary>
        /// Unique per test and never created or deleted here; ConfigurationProvider is handed it as
        /// its storage folder.
        /// </summary>
        private string root;
        private HostAnalyticsService analyticsService;
        private AnalyticsSettings settings;

        [SetUp]
        public void SetUp()
        {
            // The "N" format writes the GUID as 32 hex digits with no hyphens, which keeps the
            // folder name plain.
            root = Path.Combine(Path.GetTempPath(), "settings-" + Guid.NewGuid().ToString("N"));
            var locator = new ServiceLocator();
            var container = new ServiceContainer();
            // Both location providers are set before any service is registered or resolved, so
            // this test's registrations and lookups go to this test's locator and container.
            AnalyticsServices.SetLocationProvider(() => locator);
            MapsServices.SetLocationProvider(() => container);
            analyticsService = new HostAnalyticsService();
            container.AddService(analyticsService);

            // Each registration is a factory lambda, built as the plug-in registers it; the tests
            // resolve services only through AnalyticsServices.Get.
            AnalyticsServices.Register<ILicenseService>(() => new LicenseService());
            AnalyticsServices.Register<IConfigurationProvider>(() => new ConfigurationProvider(root));
            AnalyticsServices.Register<IAutomationStateService>(() => new ApplicationService { IsThisAnAutomationRun = true });
            AnalyticsServices.Register<IDialogService>(() => new DialogService());
            AnalyticsServices.Register<IFdiLoggerService>(() => new FdiLoggerService());
            AnalyticsServices.Register<IFdiProviderFactory>(() => new FdiProviderFactory());
            AnalyticsServices.Register<IFdiService>(() => new FdiService());
            AnalyticsServices.Register<IVeloxService>(() => new VeloxService());
            AnalyticsServices.Register<IConfigurationService>(() => new ConfigurationService());
            AnalyticsServices.Register<IFdiAnalyticsProvider>(() => new FdiAnalyticsProvider());
            AnalyticsServices.Register<IVeloxAnalyticsProvider>(() => new VeloxAnalyticsProvider());

            settings = new AnalyticsSettings();
            // Loads the current configuration into the model; the first test asserts the model
            // starts clean (IsDirty false).
            settings.ImportSettings();
        }

        [TearDown]
        public void TearDown()
        {
            AnalyticsServices.SetLocationProvider(null);
            MapsServices.SetLocationProvider(null);
        }

        [Test]
        public void Apply_VeloxChosen_ConnectsVeloxSelectsItsProviderAndStoresTheSettings()
        {
            // Only None and Simulator are offered, yet the test still sets Velox below and Apply
            // acts on it.
            settings.AvailableAnalyticsProviderTypes.Should().Equal(AnalyticsProviderType.None, AnalyticsProviderType.Simulator);
            settings.SelectedAnalyticsProviderType.Should().Be(AnalyticsProviderType.None);
            settings.IsDirty.Should().BeFalse();
            var changes = 0;
            // Counts AreSettingsChanged raises, so the test can check that a provider change fires
            // it exactly once.
            settings.AreSettingsChanged += (s, e) => changes++;

            settings.SelectedAnalyticsProviderType = AnalyticsProviderType.Velox;
            changes.Should().Be(1, "choosing a provider is signalled like any other setting");
            settings.DefaultAdditiveOpacity = 0.7;
            settings.SelectedAspectRatio = "3:2";
            settings.IsDirty.Should().BeTrue();
            // One Apply connects Velox, makes the Velox provider current in the host service,
            // writes all three values to the configuration and clears IsDirty.
            settings.Apply();

            AnalyticsServices.Get<IVeloxService>().VeloxManager.Should().NotBeNull();
            analyticsService.Current.Should().BeSameAs(AnalyticsServices.Get<IVeloxAnalyticsProvider>());
            settings.IsDirty.Should().BeFalse();
            // Read back from the configuration provider under the plug-in's id, which is what a
            // later ImportSettings loads from.
            var stored = AnalyticsServices.Get<IConfigurationProvider>().GetSettings<Configuration>(Properties.PluginIds.AnalyticsPlugin);
            stored.IsVeloxSelected.Should().BeTrue();
            stored.DefaultAdditiveOpacity.Should().Be(0.7);
            stored.AspectRatio.Should().Be("3:2");

            // A fresh tab shows what was applied.
            var reopened = new AnalyticsSettings();
            reopened.ImportSettings();
            reopened.SelectedAnalyticsProviderType.Should().Be(AnalyticsProviderType.Velox);
            reopened.DefaultAdditiveOpacity.Should().Be(0.7);

            // Going back to no provider closes Velox and falls back to the FDI provider.
            reopened.SelectedAnalyticsProviderType = AnalyticsProviderType.None;
            reopened.Apply();
            AnalyticsServices.Get<IVeloxService>().VeloxManager.Should().BeNull();
            // The `stored` object read before this second Apply now shows false, so Apply updated
            // that same Configuration instance.
            stored.IsVeloxSelected.Should().BeFalse();
            analyticsService.Current.Should().BeSameAs(AnalyticsServices.Get<IFdiAnalyticsProvider>());
        }

        [Test]
        public void Apply_NothingChangedOrChangeBelowPrecision_LeavesProviderAndConfigurationAlone()
        {
            // Holds the live configuration object, so the assertion below sees whatever Apply
            // writes, not a copy taken before.
            var configuration = AnalyticsServices.Get<IConfigurationService>().Configuration;
            var opacity = configuration.DefaultAdditiveOpacity;

            // For example 0.5 becomes 0.501. The model treats this as no change: IsDirty stays
            // false, Apply sets no provider (Current stays null) and leaves the stored opacity as
            // it was.
            settings.DefaultAdditiveOpacity = opacity + 0.001;
            settings.IsDirty.Should().BeFalse();
            settings.Apply();

            analyticsService.Current.Should().BeNull();
            configuration.DefaultAdditiveOpacity.Should().Be(opacity);
        }
    }
}
