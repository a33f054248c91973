/*
 * Builds a new export process for each job from services injected into the factory once, adding
 * the job, cancellation token, staging directory and final directory for that run. Each created
 * process owns its own step list, so runs share services but not step state.
 */
using Maps.Analytics.Plugin.Common;
using Maps.Analytics.Plugin.Common.PositionCalculator;
using Maps.Analytics.Plugin.Services.NanominAppService;
using Maps.Analytics.Plugin.Services.NanominDatabaseService;
using Maps.Common.Utils;
using Maps.Plugins.Interfaces;
using System.Threading;

namespace Maps.Analytics.Plugin.Jobs
{
    public class MineralogyExportProcessFactory : IMineralogyExportProcessFactory
    {
        private readonly IBseStitchedPyramidFinder bseStitchedPyramidFinder;
        private readonly INanominDatabaseService nanominDatabaseService;
        private readonly INanominAppService nanominAppService;
        private readonly IPositionsCalculator positionsCalculator;
        private readonly IMineralogyDataExporter mineralogyDataExporter;
        private readonly IDirectoryActionFactory directoryActionFactory;

        /// <summary>
        /// Services arrive through the constructor and are stored unchanged for every process the
        /// factory creates.
        /// </summary>
        public MineralogyExportProcessFactory(
            INanominAppService nanominAppService,
            INanominDatabaseService nanominDatabaseService,
            IBseStitchedPyramidFinder bseStitchedPyramidFinder,
            IPositionsCalculator positionsCalculator,
            IMineralogyDataExporter mineralogyDataExporter,
            IDirectoryActionFactory directoryActionFactory
            )
        {
            this.nanominAppService = nanominAppService;
            this.nanominDatabaseService = nanominDatabaseService;
            this.bseStitchedPyramidFinder = bseStitchedPyramidFinder;
            this.positionsCalculator = positionsCalculator;
            this.mineralogyDataExporter = mineralogyDataExporter;
            this.directoryActionFactory = directoryActionFactory;
        }

        /// <summary>
        /// The two directory strings have the same type, so swapping them would still compile.
        /// localExportedDir is the staging path and finalExportDir the destination, as the engine
        /// builds them.
        /// </summary>
        public IMineralogyExportProcess Create(MineralogyExportJob currentMineralogyJob, CancellationToken cancelTrigger, string localExportedDir, string finalExportDir)
        {
            return new MineralogyExportProcess(
                positionsCalculator,
                nanominDatabaseService, 
                bseStitchedPyramidFinder, 
                mineralogyDataExporter,
                directoryActionFactory,
                nanominAppService,
                currentMineralogyJob,
                cancelTrigger,
                localExportedDir,
                finalExportDir);
        }
    }
}
