// Stand-in for the host application's plug-in API: not the real product.
namespace Maps.Plugins.Interfaces
{
    using System;

    /// <summary>
    /// Runs the jobs it can serve, one at a time.
    /// </summary>
    public interface IJobEngine : IDisposable
    {
        event EventHandler Stopped;

        event EventHandler Completed;

        event EventHandler<JobErrorEventArgs> Error;

        bool CanServeJob(IJob job);

        /// <summary>
        /// False when the job cannot start yet; the tuple then holds a message and a callback
        /// that returns true once the user has dealt with it.
        /// </summary>
        bool CheckPrerequisites(IJob job, out Tuple<string, Func<bool>> tupleCallback);

        void Start(IJob job);
    }
}
