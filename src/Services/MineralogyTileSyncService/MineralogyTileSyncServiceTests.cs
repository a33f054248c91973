using System;
using Maps.Analytics.Plugin.Common.TaskWrap;
using Maps.Analytics.Plugin.Services.NanominDatabaseService;
using Maps.Plugins.Services.Host;
using NUnit.Framework;
using Rhino.Mocks;

namespace Maps.Analytics.Plugin.Services.MineralogyTileSyncService
{
    /// <summary>
    /// Moving stored mineralogy tile data after a resize, constructed directly: AnalyticsPlugin
    /// registers it under its concrete type and nothing asks for it.
    /// </summary>
    [TestFixture]
    public class MineralogyTileSyncServiceTests
    {
        private LayersManagerService layersManager;
        private INanominDatabaseService nanominDatabaseService;
        private TileLayer tileLayer;

        [SetUp]
        public void SetUp()
        {
            layersManager = new LayersManagerService();
            nanominDatabaseService = MockRepository.GenerateStub<INanominDatabaseService>();
            var taskWrapper = MockRepository.GenerateStub<ITaskWrapper>();
            taskWrapper.Stub(t => t.StartNew(null)).IgnoreArguments().WhenCalled(c => ((Action)c.Arguments[0])());
            new MineralogyTileSyncService(nanominDatabaseService, layersManager, new DialogService(), taskWrapper);
            tileLayer = layersManager.AddLayer(new TileLayer("Tiles") { Columns = 2, Rows = 2 });
        }

        /// <summary>
        /// Growing to the right or down, or a layer without acquired tiles, leaves the data alone.
        /// </summary>
        [Test]
        public void ResizeThatKeepsTileIndicesMovesNothing()
        {
            layersManager.ResizeTileLayer(tileLayer, 3, 2, true, false);
            tileLayer.MarkAcquired(0, 0);
            layersManager.ResizeTileLayer(tileLayer, 4, 3, false, false);

            Assert.IsEmpty(nanominDatabaseService.GetArgumentsForCallsMadeOn(n => n.UpdateSavedTileDataWithOffset(null, 0, 0)));
        }

        /// <summary>
        /// Growing left by one column and down by one row renumbers the columns only: rows added at
        /// the bottom do not move the acquired tiles.
        /// </summary>
        [Test]
        public void ResizeToTheLeftShiftsTheColumnsOnly()
        {
            tileLayer.MarkAcquired(0, 0);

            layersManager.ResizeTileLayer(tileLayer, 3, 3, true, false);

            nanominDatabaseService.AssertWasCalled(n => n.UpdateSavedTileDataWithOffset(tileLayer, 1, 0));
        }
    }
}
