using Fei.Applications.NanoMineral.BasicTypes.Classification;
using Fei.Applications.NanoMineral.Database;
using Maps.Plugins.Interfaces;
using Maps.Plugins.Interfaces.Services.AnalyticsService;
using System.Linq;
using Maps.Plugins.Services;
using Maps.Plugins.Services.AnalyticsService;

namespace Maps.Analytics.Plugin.Services.NanominAppService.Particulation
{
    /// <summary>
    /// Starts particle detection for a tile layer using its stored analytics parameters.
    /// </summary>
    internal class ParticulationProcessor: IParticulationProcessor
    {
        private readonly IAnalyticsService analyticsService;
        private readonly IParticulationRunner particulationRunner;
        private readonly INanominLayerDataHelper nanominLayerDataHelper;
        private readonly IXRayDbContextFactoryFactory xrayDbFactoryFactory;

        public ParticulationProcessor(IParticulationRunner particulationRunner,
                                      IAnalyticsService analyticsService,
                                      INanominLayerDataHelper nanominLayerDataHelper, 
                                      IXRayDbContextFactoryFactory xrayDbFactoryFactory)
        {
            this.particulationRunner = particulationRunner;
            this.analyticsService = analyticsService;
            this.nanominLayerDataHelper = nanominLayerDataHelper;
            this.xrayDbFactoryFactory = xrayDbFactoryFactory;
        }

        /// <summary>
        /// Start particles detection, the processing will use analytics parameters stored for the given tile layer
        /// </summary>
        /// <param name="tileLayer"></param>
        public void StartParticulation(ITileLayer tileLayer)
        {
            // Does nothing when the analytics service is unavailable or acquisition is disabled
            // for the layer.
            if (analyticsService.IsAvailable)
            {
                var analyticsDataset = tileLayer.GetAnalyticsDataset();
                if (analyticsDataset.IsAcquisitionEnabled)
                {
                    string projectFolder = nanominLayerDataHelper.GetDataPath(tileLayer);
                    var xRayDbContextFactory = this.xrayDbFactoryFactory.CreateFactoryForEmptyMeasurementDb(projectFolder, null);
                    using (var dbContext = xRayDbContextFactory.Connect(DbConnectMode.ReadWrite))
                    {
                        // Single throws if the measurement database has no tile set with the
                        // layer's Guid, or more than one.
                        var tileSet = dbContext.TileSets.Single(ts => ts.Id == tileLayer.Guid);
                        //DatGui mapped 100% BSE to DeSpeckle 255, therefore we are doing the equivalent
                        //used by particulator io to pick up the DeSpeckle settings and pass a sensible number (too high and you maskless will be empty)
                        double despeckleThresholdPercentFrom100ToDespeckleRange = analyticsDataset.DatasetParameters.BseThreshold.Value * 255 / 100;
                        this.particulationRunner.Run(projectFolder, tileSet.Id, despeckleThresholdPercentFrom100ToDespeckleRange);
                    };
                }
            }
        }
    }
}
