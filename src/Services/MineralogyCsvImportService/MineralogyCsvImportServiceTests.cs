/*
 * Tests MineralogyCsvImportService.CreateTileSetsFromCsv, which reads a measurement CSV, checks
 * its rows, and turns valid rows into tagged tile layers. SetUp puts logging, configuration,
 * holder, layers, analytics, dialog and selection services in a container, registers licence,
 * automation-state, FDI and configuration factories through AnalyticsServices, selects an FDI, and
 * installs the FDI analytics provider. It then builds the import service and its validation by
 * hand from these pieces. Helpers create a holder with two sample areas around a reference point
 * and write CSV files with a fixed header. The tests cover a valid import, per-row errors, a
 * missing or empty file, no holder or provider, and a cancelled token.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Fei.Applications.Perseus.Base.Types;
using FluentAssertions;
using Maps.Analytics.Plugin.Common;
using Maps.Analytics.Plugin.Common.CsvParser;
using Maps.Analytics.Plugin.Common.MiningTags.Validation;
using Maps.Analytics.Plugin.PublicServices.AnalyticsProvider;
using Maps.Analytics.Plugin.Services.AnalyticsLayerDataService;
using Maps.Analytics.Plugin.Services.ConfigurationService;
using Maps.Analytics.Plugin.Services.FdiLoggerService;
using Maps.Analytics.Plugin.Services.FdiService;
using Maps.Analytics.Plugin.Services.NanominAppService;
using Maps.Common.Services;
using Maps.Common.Services.ServiceContainer;
using Maps.Licensing;
using Maps.Licensing.Interfaces;
using Maps.Plugins.Interfaces;
using Maps.Plugins.Interfaces.Services;
using Maps.Plugins.Services.AnalyticsService;
using Maps.Plugins.Services.Host;
using Maps.Plugins.Services.ServiceLocator;
using Maps.Plugins.Services.Services.AutomationStateService;
using Maps.Stubs.Devices;
using NUnit.Framework;
using Rhino.Mocks;

namespace Maps.Analytics.Plugin.Services.MineralogyCsvImportService
{
    /// <summary>
    /// Importing a mineralogy measurement template through the import service and its
    /// validation, built as AnalyticsPlugin.RegisterServices builds them, over the stand-in host
    /// (holder with two sample areas and a reference point, one template) and the FDI provider with
    /// the Bruker FDI selected directly (licences are refused).
    /// </summary>
    [TestFixture]
    public class MineralogyCsvImportServiceTests
    {
        private string root;
        private HolderService holderService;
        private LayersManagerService layersManager;
        private HostAnalyticsService analyticsService;
        private AnalyticsLayerDataService.AnalyticsLayerDataService layerDataService;
        private MineralogyCsvImportService importService;

        [SetUp]
        public void SetUp()
        {
            // Created now because WriteCsv writes straight into it and TearDown deletes it without
            // checking that it exists.
            root = Path.Combine(Path.GetTempPath(), "csvimport-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(root);
            var locator = new ServiceLocator();
            var container = new ServiceContainer();
            // Installed before the registrations below, because AnalyticsServices.Register and Get
            // go through this locator.
            AnalyticsServices.SetLocationProvider(() => locator);
            MapsServices.SetLocationProvider(() => container);

            var configProvider = new ConfigurationProvider(root);
            // The holder service also carries the template list the CSV's Template column is
            // checked against; it is passed twice to both constructors below.
            holderService = new HolderService { CurrentHolder = CreateHolder() };
            holderService.TemplateList.Add(new Template("Mineralogy Template"));
            layersManager = new LayersManagerService();
            analyticsService = new HostAnalyticsService();
            var dialogService = new DialogService();
            foreach (var service in new object[] { new Maps.Common.Services.Logging.LoggingService(), configProvider, holderService, layersManager, analyticsService, dialogService, new SelectionService() })
            {
                container.AddService(service);
            }

            AnalyticsServices.Register<ILicenseService>(() => new LicenseService());
            AnalyticsServices.Register<IConfigurationProvider>(() => configProvider);
            AnalyticsServices.Register<IAutomationStateService>(() => new ApplicationService());
            AnalyticsServices.Register<IFdiLoggerService>(() => new FdiLoggerService.FdiLoggerService());
            AnalyticsServices.Register<IFdiProviderFactory>(() => new FdiProviderFactory());
            AnalyticsServices.Register<IFdiService>(() => new FdiService.FdiService());
            AnalyticsServices.Register<IConfigurationService>(() => new ConfigurationService.ConfigurationService());
            AnalyticsServices.Register<IFdiAnalyticsProvider>(() => new FdiAnalyticsProvider());
            // The FDI is selected before the provider is resolved and installed. A later test
            // selects FdiType.None to leave no provider.
            AnalyticsServices.Get<IFdiService>().SelectFdi(FdiType.Bruker);
            analyticsService.SetAnalyticsProvider(AnalyticsServices.Get<IFdiAnalyticsProvider>());

            layerDataService = new AnalyticsLayerDataService.AnalyticsLayerDataService(container, new NanominLayerDataHelper(configProvider));
            var csvParser = new MeasurementSetupCsvParser();
            // holderService and dialogService are each passed in two parameter positions, filling
            // two service roles each.
            importService = new MineralogyCsvImportService(layersManager, csvParser, holderService, holderService, layerDataService,
                new MineralogyCsvImportValidation(holderService, csvParser, holderService, new MiningTagValidationFactory(),
                    analyticsService, dialogService, dialogService), new StandInMicroscope(Guid.NewGuid(), root));
        }

        [TearDown]
        public void TearDown()
        {
            AnalyticsServices.SetLocationProvider(null);
            MapsServices.SetLocationProvider(null);
            Directory.Delete(root, true);
        }

        [Test]
        public void CreateTileSetsFromCsv_ValidRows_CreatesOneTaggedTileSetPerRowInItsSampleAreaGroup()
        {
            // Row 1 uses hole 1 and row 2 uses hole 2. Row 2 leaves "Size fraction Weight %"
            // empty.
            var file = WriteCsv(
                "1,Survey A,First survey,Sample 1,Core,12.5,+75um,40,Project X,R1,Mineralogy Template,S-001",
                "2,Survey A,First survey,Sample 2,Core,7,-75um,,Project X,R2,Mineralogy Template,S-002");
            var progress = new List<double>();

            // Progress reports the share of rows done: with two rows, 1/2 = 0.5, then 2/2 = 1.0.
            var result = importService.CreateTileSetsFromCsv(file, progress.Add);

            result.Succeeded.Should().BeTrue(result.ErrorMessage);
            progress.Should().Equal(0.5, 1.0);
            var tileSets = layersManager.GetAllLayers().OfType<ITileLayer>().ToList();
            // Each tile layer's display name comes from the last column, Sample Code.
            tileSets.Select(t => t.DisplayName).Should().Equal("S-001", "S-002");
            // Hole 2 is the second sample area: the reference point in between is not counted.
            var groupB = layersManager.GetAllLayers().OfType<ILayerGroup>().Single(g => g.DisplayName == "Area B");
            groupB.Children.Should().Contain(tileSets[1]);
            // The second tile set takes Area B's X position of 0.02.
            tileSets[1].StagePosition.X.Value.Should().BeApproximately(0.02, 1e-9);
            var tags = layerDataService.GetLayerData(tileSets[0]);
            tags.IsAcquisitionEnabled.Should().BeTrue();
            tags.MineralogyProjectName.Should().Be("Project X");
            tags.SampleWeight.Should().Be(12.5);
            tags.SizeFractionWeightPercent.Should().Be(40);
            // An empty weight percent is stored as 100.
            layerDataService.GetLayerData(tileSets[1]).SizeFractionWeightPercent.Should().Be(100);
        }

        [Test]
        public void CreateTileSetsFromCsv_RowsWithErrors_ReportsEveryIssuePerRowAndCreatesNothing()
        {
            // Row 2 names hole 3, beyond the two non-reference areas, and a template not in the
            // holder service's list. Row 1 is valid.
            var file = WriteCsv(
                "1,Survey A,First survey,Sample 1,Core,12.5,+75um,40,Project X,R1,Mineralogy Template,S-001",
                "3,Survey A,First survey,Sample 2,Core,7,-75um,,Project X,R2,Unknown Template,S-002");

            var result = importService.CreateTileSetsFromCsv(file);

            result.Succeeded.Should().BeFalse();
            result.Cancelled.Should().BeFalse();
            // Both of row 2's problems appear in one message under "Row 2", and valid row 1 is not
            // named. Because errors were found, row 1 produces no layer either.
            result.ErrorMessage.Should().StartWith("Errors in Row 2:")
                .And.Contain("Hole Position is out of range of the holder. Must be between 1 and 2")
                .And.Contain("Template 'Unknown Template' not found in Maps")
                .And.NotContain("Row 1");
            layersManager.GetAllLayers().Should().BeEmpty();

            // A path that does not exist returns an error message rather than throwing.
            importService.CreateTileSetsFromCsv(Path.Combine(root, "absent.csv")).ErrorMessage
                .Should().Be("Make sure the file exists and is not open in another program.");
            // WriteCsv with no rows writes only the header, which counts as no entries.
            importService.CreateTileSetsFromCsv(WriteCsv()).ErrorMessage
                .Should().Be("No entries were found in the Mineralogy Measurement template file.");
        }

        [Test]
        public void CreateTileSetsFromCsv_NoHolderOrNoProvider_IsCancelledBeforeReadingTheFile()
        {
            var file = WriteCsv("1,Survey A,First survey,Sample 1,Core,12.5,+75um,40,Project X,R1,Mineralogy Template,S-001");

            // With no holder the import is reported as cancelled, not failed, even though the file
            // itself is valid.
            holderService.CurrentHolder = null;
            importService.CreateTileSetsFromCsv(file).Cancelled.Should().BeTrue();

            holderService.CurrentHolder = CreateHolder();
            AnalyticsServices.Get<IFdiService>().SelectFdi(FdiType.None);
            // FdiType.None leaves no usable provider, which also cancels the import.
            importService.CreateTileSetsFromCsv(file).Cancelled.Should().BeTrue();

            layersManager.GetAllLayers().Should().BeEmpty();
        }

        [Test]
        public void CreateTileSetsFromCsv_CancelledToken_StopsBeforeTheNextRow()
        {
            var file = WriteCsv("1,Survey A,First survey,Sample 1,Core,12.5,+75um,40,Project X,R1,Mineralogy Template,S-001");
            // Cancelled before the call, so the single valid row never becomes a tile layer.
            var cancellation = new CancellationTokenSource();
            cancellation.Cancel();

            var result = importService.CreateTileSetsFromCsv(file, null, cancellation.Token);

            result.Cancelled.Should().BeTrue();
            layersManager.GetAllLayers().OfType<ITileLayer>().Should().BeEmpty();
        }

        /// <summary>
        /// Three 5 mm areas at X 0, 0.01 and 0.02. The middle one is a reference point and is
        /// skipped in hole numbering, so holes run from 1 to 2, and hole 2 is "Area B".
        /// </summary>
        private static Holder CreateHolder()
        {
            var size = Length.FromMillimeters(5);
            return new Holder("Holder",
                new SampleAreaDefinition("Area A", new Position(0.0, 0.0, null, null), size, size),
                new SampleAreaDefinition("Reference", new Position(0.01, 0.0, null, null), size, size, isReferencePoint: true),
                new SampleAreaDefinition("Area B", new Position(0.02, 0.0, null, null), size, size));
        }

        /// <summary>
        /// Each call writes a new file with a random name: the twelve-column header line followed
        /// by the given rows, in order.
        /// </summary>
        private string WriteCsv(params string[] rows)
        {
            var file = Path.Combine(root, Guid.NewGuid().ToString("N") + ".csv");
            File.WriteAllLines(file, new[] { "Hole Position,Survey Name,Survey Description,Sample Name,Sample Description,Sample Weight,Size fraction,Size fraction Weight %,Mineralogy Project Name,Replicate,Template,Sample Code" }.Concat(rows));
            return file;
        }

        /// <summary>
        /// A minimal template with only a display name; the "Mineralogy Template" rows match it by
        /// that name.
        /// </summary>
        private class Template : ITileSetTemplate
        {
            public Template(string displayName)
            {
                DisplayName = displayName;
            }

            public string DisplayName { get; }
        }
    }
}
