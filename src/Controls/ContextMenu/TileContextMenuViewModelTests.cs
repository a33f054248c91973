/*
 * Checks when the tile context menu view model enables its command for opening a tile's analytics
 * data folder, and whether its AnalyticsFolderAvailable property follows the selected tile. Setup
 * creates a fresh stub for each service and registers it on a service container stub that the
 * global locator returns. It then builds the view model from the selection, configuration and
 * directory stubs. Each CanExecute test stubs one more condition in turn: analytics availability,
 * how many tiles are selected, the kind of selected layer, the dataset from the current provider,
 * acquired tiles and folder existence. The last test uses real host services and a temporary
 * folder on disk instead of stubs.
 */
using FluentAssertions;
using Maps.Analytics.Plugin.Controls.ContextMenu;
using Maps.Common.Services;
using Maps.Common.Services.ServiceContainer;
using Maps.Plugins.Interfaces;
using Maps.Plugins.Interfaces.Services;
using Maps.Plugins.Interfaces.Services.AnalyticsService;
using Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider;
using Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.Dataset;
using Maps.Plugins.Interfaces.Services.DialogService;
using NUnit.Framework;
using Rhino.Mocks;
using System;
using System.Collections.Generic;
using SystemInterface.IO;

namespace Maps.Analytics.Plugin.Controls.ContextMenu
{
    [TestFixture]
    public class TileContextMenuViewModelTests
    {
        #region Setup

        /// <summary>
        /// Static so the locator lambda in the constructor can reach it, and thread-static so
        /// fixtures on other threads keep their own container.
        /// </summary>
        [ThreadStatic]
        private static IServiceContainer serviceContainerStub;
        private TileContextMenuViewModel viewModelUnderTest;
        private ISelectionService selectionService;
        private IConfigurationProvider configurationProvider;
        private IAnalyticsService analyticsService;
        private IDialogService dialogService;
        private IDirectory directory;

        /// <summary>
        /// The lambda reads serviceContainerStub on every lookup rather than capturing it once, so
        /// it returns the stub that the latest Setup stored.
        /// </summary>
        public TileContextMenuViewModelTests()
        {
            // Set mock service container locator
            MapsServices.SetLocationProvider(() => serviceContainerStub);
        }

        [SetUp]
        public void Setup()
        {
            // A new container stub for each test keeps one test's stubbed returns from leaking
            // into the next.
            serviceContainerStub = MockRepository.GenerateStub<IServiceContainer>();

            selectionService = MockRepository.GenerateStub<ISelectionService>();
            // Stubbing the generic GetService<T> through the IServiceLocator view lets each
            // service type resolve to its own stub.
            serviceContainerStub.Stub(sc => ((IServiceLocator)sc).GetService<ISelectionService>()).Return(selectionService);

            configurationProvider = MockRepository.GenerateStub<IConfigurationProvider>();
            serviceContainerStub.Stub(sc => ((IServiceLocator)sc).GetService<IConfigurationProvider>()).Return(configurationProvider);

            // The analytics and dialog stubs are not passed to the constructor below; tests
            // configure them only through this shared container.
            analyticsService = MockRepository.GenerateStub<IAnalyticsService>();
            serviceContainerStub.Stub(sc => ((IServiceLocator)sc).GetService<IAnalyticsService>()).Return(analyticsService);

            dialogService = MockRepository.GenerateStub<IDialogService>();
            serviceContainerStub.Stub(sc => ((IServiceLocator)sc).GetService<IDialogService>()).Return(dialogService);

            // Rhino stubs return default values for members that are not stubbed, so Exists
            // reports false unless a test stubs it.
            directory = MockRepository.GenerateStub<IDirectory>();
            viewModelUnderTest = new TileContextMenuViewModel(selectionService, configurationProvider, directory);
        }

        #endregion

        [Test]
        public void CanOpenDataFolder_AnalyticsUnavailable_False()
        {
            // Only availability is stubbed, so the selection, layer and provider stubs all return
            // their defaults.
            analyticsService.Stub(a => a.IsAvailable).Return(false);

            Assert.IsFalse(viewModelUnderTest.OpenAnalyticsTileDataFolderCommand.CanExecute(null), "show analytics data folder shouldn't be enabled when the analytics service is unavailable.");
        }

        [Test]
        public void CanOpenDataFolder_NoTileSelected_False()
        {
            analyticsService.Stub(a => a.IsAvailable).Return(true);

            // An empty but non-null list covers the zero-tile case separately from a missing
            // selection.
            selectionService.Stub(ss => ss.CurrentTiles).Return(new List<ITile>());
            Assert.IsFalse(viewModelUnderTest.OpenAnalyticsTileDataFolderCommand.CanExecute(null), "show analytics data folder shouldn't be enabled when no tiles are selected");
        }

        [Test]
        public void CanOpenDataFolder_MultipleTilesSelected_False()
        {
            analyticsService.Stub(a => a.IsAvailable).Return(true);

            var tile1 = MockRepository.GenerateStub<ITile>();
            var tile2 = MockRepository.GenerateStub<ITile>();
            // Two tiles with every later condition left unset; false is expected, as with no
            // tiles.
            selectionService.Stub(ss => ss.CurrentTiles).Return(new List<ITile> { tile1, tile2 });
            Assert.IsFalse(viewModelUnderTest.OpenAnalyticsTileDataFolderCommand.CanExecute(null), "show analytics data folder shouldn't be enabled when no tiles are selected");
        }

        [Test]
        public void CanOpenDataFolder_SelectedLayerNotTileLayer_False()
        {
            analyticsService.Stub(a => a.IsAvailable).Return(true);

            var tile = MockRepository.GenerateStub<ITile>();
            selectionService.Stub(ss => ss.CurrentTiles).Return(new List<ITile> { tile });

            // An annotation layer stub does not implement ITileLayer, so the command is expected
            // to stay disabled even with one tile selected.
            var selectedLayer = MockRepository.GenerateStub<IAnnotationLayer>();
            selectionService.Stub(ss => ss.CurrentLayer).Return(selectedLayer);

            Assert.IsFalse(viewModelUnderTest.OpenAnalyticsTileDataFolderCommand.CanExecute(null), "show analytics data folder shouldn't be enabled when the selected layer isn't a tile layer");
        }

        [Test]
        public void CanOpenDataFolder_SelectedLayerIsAnalyticsTileLayer_NothingAcquired_False()
        {
            analyticsService.Stub(a => a.IsAvailable).Return(true);

            var tile = MockRepository.GenerateStub<ITile>();
            selectionService.Stub(ss => ss.CurrentTiles).Return(new List<ITile> { tile });

            // HasAcquiredTiles is not stubbed, so it stays at false.
            var selectedLayer = MockRepository.GenerateStub<ITileLayer>();
            
            selectionService.Stub(ss => ss.CurrentLayer).Return(selectedLayer);

            // The dataset stub's properties are not set here either, so IsAcquisitionEnabled reads
            // as false.
            var analyticsDataset = MockRepository.GenerateStub<IAnalyticsDataset>();
            var analyticsProvider = MockRepository.GenerateStub<IAnalyticsProvider>();
            // Is.Anything matches any layer and configuration, so the provider returns this
            // dataset whatever arguments the view model passes.
            analyticsProvider.Stub(p => p.GetDataset(Arg<ITileLayer>.Is.Anything, Arg<IConfigurationProvider>.Is.Anything)).Return(analyticsDataset);

            analyticsService.Stub(a => a.Current).Return(analyticsProvider);

            Assert.IsFalse(viewModelUnderTest.OpenAnalyticsTileDataFolderCommand.CanExecute(null), "show analytics data folder should not be enabled on tile layer with nothing acquired");
        }

        [Test]
        public void CanOpenDataFolder_SelectedLayerIsAnalyticsTileLayer_IsAcquisitionNotEnabled_False()
        {
            analyticsService.Stub(a => a.IsAvailable).Return(true);

            var tile = MockRepository.GenerateStub<ITile>();
            selectionService.Stub(ss => ss.CurrentTiles).Return(new List<ITile> { tile });

            var selectedLayer = MockRepository.GenerateStub<ITileLayer>();
            
            selectionService.Stub(ss => ss.CurrentLayer).Return(selectedLayer);

            var analyticsDataset = MockRepository.GenerateStub<IAnalyticsDataset>();
            // Stub properties keep the values assigned to them, so this explicit false is what the
            // view model reads.
            analyticsDataset.IsAcquisitionEnabled = false;
            var analyticsProvider = MockRepository.GenerateStub<IAnalyticsProvider>();
            analyticsProvider.Stub(p => p.GetDataset(Arg<ITileLayer>.Is.Anything, Arg<IConfigurationProvider>.Is.Anything)).Return(analyticsDataset);

            analyticsService.Stub(a => a.Current).Return(analyticsProvider);

            Assert.IsFalse(viewModelUnderTest.OpenAnalyticsTileDataFolderCommand.CanExecute(null), "show analytics data folder should not be enabled on tile layer without analytics acquisition enabled.");
        }

        [Test]
        public void CanOpenDataFolder_SelectedLayerIsAnalyticsTileLayer_DataAcquiredAndAcquisitionEnabled_True()
        {
            analyticsService.Stub(a => a.IsAvailable).Return(true);

            var tile = MockRepository.GenerateStub<ITile>();
            selectionService.Stub(ss => ss.CurrentTiles).Return(new List<ITile> { tile });

            var selectedLayer = MockRepository.GenerateStub<ITileLayer>();
            // Acquired tiles, enabled acquisition and an existing folder are all set, which makes
            // this the only CanExecute test that expects true.
            selectedLayer.Stub(tl => tl.HasAcquiredTiles).Return(true);
            selectionService.Stub(ss => ss.CurrentLayer).Return(selectedLayer);
            // The view model offers the command when the tile's analytics folder exists.
            configurationProvider.Stub(c => c.GetTileLayerDataFolder(selectedLayer)).Return("layerFolder");
            // Every path is reported as existing, so the result does not depend on how a folder
            // path is built from layerFolder.
            directory.Stub(d => d.Exists(Arg<string>.Is.Anything)).Return(true);

            var analyticsDataset = MockRepository.GenerateStub<IAnalyticsDataset>();
            analyticsDataset.IsAcquisitionEnabled = true;
            var analyticsProvider = MockRepository.GenerateStub<IAnalyticsProvider>();
            analyticsProvider.Stub(p => p.GetDataset(Arg<ITileLayer>.Is.Anything, Arg<IConfigurationProvider>.Is.Anything)).Return(analyticsDataset);

            analyticsService.Stub(a => a.Current).Return(analyticsProvider);

            Assert.IsTrue(viewModelUnderTest.OpenAnalyticsTileDataFolderCommand.CanExecute(null), "show analytics data folder should be enabled");
        }

        [Test]
        public void CanOpenDataFolder_SelectedLayerIsNotAnalyticsTileLayer_False()
        {
            analyticsService.Stub(a => a.IsAvailable).Return(true);

            var tile = MockRepository.GenerateStub<ITile>();
            selectionService.Stub(ss => ss.CurrentTiles).Return(new List<ITile> { tile });

            var selectedLayer = MockRepository.GenerateStub<ITileLayer>();
            
            selectionService.Stub(ss => ss.CurrentLayer).Return(selectedLayer);

            var analyticsProvider = MockRepository.GenerateStub<IAnalyticsProvider>();
            // The cast gives Return a typed null, so the provider yields no dataset for the layer.
            analyticsProvider.Stub(p => p.GetDataset(Arg<ITileLayer>.Is.Anything, Arg<IConfigurationProvider>.Is.Anything)).Return((IAnalyticsDataset)null);
            analyticsService.Stub(a => a.Current).Return(analyticsProvider);

            Assert.IsFalse(viewModelUnderTest.OpenAnalyticsTileDataFolderCommand.CanExecute(null), "show analytics data folder should not be enabled for non analytics tile set");
        }

        [Test]
        public void AnalyticsFolderAvailable_OnlyForTheSelectedTilesOwnFolder()
        {
            // Real folders under the stand-in host's project folder: the tile in column 2, row 1
            // has acquired data, the tile in column 1, row 2 has not.
            var root = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "tilemenu-" + Guid.NewGuid().ToString("N"));
            // The real configuration provider is rooted in a folder named with a fresh GUID under
            // the temp path, so separate runs never share files.
            var host = new Maps.Plugins.Services.Host.ConfigurationProvider(root);
            var selection = new Maps.Plugins.Services.Host.SelectionService();
            var tileLayer = new Maps.Plugins.Services.Host.TileLayer("Tiles");
            // Creates one tile's Analytics subfolder, named by its X and Y, under the layer's data
            // folder; no folder exists for any other tile.
            System.IO.Directory.CreateDirectory(System.IO.Path.Combine(host.GetTileLayerDataFolder(tileLayer), "Analytics", "Tile_X2-Y1"));
            // DirectoryWrap goes to the real file system, so the view model sees the folder that
            // was just created.
            var target = new TileContextMenuViewModel(selection, host, new SystemWrapper.IO.DirectoryWrap());
            try
            {
                // The layer is selected once, and the property is read again after each tile
                // selection change.
                selection.SelectLayer(tileLayer);
                selection.SelectTiles(Tuple.Create(1, 2));
                target.AnalyticsFolderAvailable.Should().BeTrue();

                selection.SelectTiles(Tuple.Create(2, 1));
                target.AnalyticsFolderAvailable.Should().BeFalse();
                // With no tiles selected the property is expected to be false.
                selection.SelectTiles();
                target.AnalyticsFolderAvailable.Should().BeFalse();
            }
            finally
            {
                // The recursive delete in finally removes the temporary tree even when an
                // assertion throws.
                System.IO.Directory.Delete(root, true);
            }
        }
    }
}
