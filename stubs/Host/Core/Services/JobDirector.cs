// Stand-in for the host application's services (in memory, for an example host and tests): not the real product.
namespace Maps.Plugins.Services.Host
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using Maps.Common.PerseusBase;
    using Maps.Plugins.Data;
    using Maps.Plugins.Interfaces;
    using Maps.Plugins.Interfaces.Services;

    /// <summary>
    /// Keeps the queued jobs; RunQueuedJobs runs them in order, each on the first of the given
    /// engines that serves it, and waits for each to end.
    /// </summary>
    public class JobDirector : IAcquisitionJobDirector, IProcessingJobDirector
    {
        private readonly IList<IJobEngine> engines;
        private readonly List<IJob> queue = new List<IJob>();
        private JobState state = JobState.Idle;

        public JobDirector(IList<IJobEngine> engines)
        {
            this.engines = engines;
        }

        public event EventHandler StateChanged;

        public event EventHandler<CurrentJobChangedEventArgs> CurrentJobChanged;

        public JobState State
        {
            get => state;
            private set
            {
                state = value;
                StateChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public IJob CurrentJob { get; private set; }

        public IList<IJob> QueuedJobs => queue.ToList();

        public void QueueJob(IJob job)
        {
            queue.Add(job);
        }

        public void BringJobToFront(IJob job)
        {
            if (queue.Remove(job))
            {
                queue.Insert(0, job);
            }
        }

        public void RunQueuedJobs()
        {
            while (queue.Count > 0)
            {
                var job = queue[0];
                queue.RemoveAt(0);
                Run(job);
            }
        }

        private void Run(IJob job)
        {
            var engine = engines.FirstOrDefault(e => e.CanServeJob(job));
            if (engine == null)
            {
                job.JobState = JobState.Error;
                job.ErrorMessage = "No job engine serves this job.";
                return;
            }

            if (!engine.CheckPrerequisites(job, out var prerequisite))
            {
                job.JobState = JobState.Error;
                job.ErrorMessage = prerequisite?.Item1 ?? "The job's prerequisites are not met.";
                return;
            }

            SetCurrentJob(job);
            State = JobState.Busy;
            using (var ended = new ManualResetEventSlim())
            {
                EventHandler onEnd = (s, e) => ended.Set();
                EventHandler<JobErrorEventArgs> onError = (s, e) =>
                {
                    job.ErrorMessage = e.Exception?.Message;
                    ended.Set();
                };
                engine.Completed += onEnd;
                engine.Stopped += onEnd;
                engine.Error += onError;
                try
                {
                    engine.Start(job);
                    ended.Wait();
                }
                finally
                {
                    engine.Completed -= onEnd;
                    engine.Stopped -= onEnd;
                    engine.Error -= onError;
                }
            }

            SetCurrentJob(null);
            State = JobState.Idle;
        }

        private void SetCurrentJob(IJob job)
        {
            var previous = CurrentJob;
            CurrentJob = job;
            CurrentJobChanged?.Invoke(this, new CurrentJobChangedEventArgs(previous, job));
        }
    }
}
