// Stand-in for the host application's plug-in API: not the real product.
namespace Maps.Common.PerseusBase
{
    using System;
    using Maps.Plugins.Data;
    using Maps.Plugins.Interfaces;

    /// <summary>
    /// Runs queued jobs one after another, each on the job engine that serves it.
    /// </summary>
    public interface IJobDirector
    {
        event EventHandler StateChanged;

        event EventHandler<CurrentJobChangedEventArgs> CurrentJobChanged;

        JobState State { get; }

        IJob CurrentJob { get; }

        void QueueJob(IJob job);

        /// <summary>
        /// Moves a queued job to the head of the queue.
        /// </summary>
        void BringJobToFront(IJob job);
    }
}
