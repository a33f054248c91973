/*
 * Base for one stage of a mineralogy export. It holds the job and the cancellation token, and
 * raises an event whenever a subclass sets its progress or description.
 */
using System;
using System.Threading;
using Maps.Analytics.Plugin.Common.PositionCalculator;
using Maps.Analytics.Plugin.Services.NanominAppService;
using Maps.Analytics.Plugin.Services.NanominDatabaseService;
using Maps.Common.Utils;
using Maps.Plugins.Interfaces;

namespace Maps.Analytics.Plugin.Jobs
{
    public abstract class MineralogyExportJobStep
    {
        protected CancellationToken CancelToken;
        protected MineralogyExportJob CurrentMineralogyJob;

        private double stepProgress;
        /// <summary>
        /// The process reads this as a fraction of the step, from 0 to 1, when mapping it into
        /// overall progress. The event fires on every set, even when the value is unchanged.
        /// </summary>
        public double StepProgress
        {
            get => stepProgress;
            protected set
            {
                stepProgress = value;
                StepProgressChanged?.Invoke(this, stepProgress);
            }
        }

        private string description;
        public string Description
        {
            get => description;
            protected set
            {
                description = value;
                DescriptionChanged?.Invoke(this, description);
            }
        }

        public event EventHandler<double> StepProgressChanged;
        public event EventHandler<string> DescriptionChanged;

        public MineralogyExportJobStep(MineralogyExportJob currentMineralogyJob, CancellationToken cancelToken)
        {
            CancelToken = cancelToken;
            CurrentMineralogyJob = currentMineralogyJob;
        }

        public abstract void RunStep();

        /// <summary>
        /// Throws OperationCanceledException once a stop has been requested; subclasses call it
        /// wherever a stop may be honoured.
        /// </summary>
        protected void CheckForStopRequest()
        {
            CancelToken.ThrowIfCancellationRequested();
        }
    }
}
