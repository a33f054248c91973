// Stand-in for the host application's plug-in API: not the real product.
namespace Maps.Common.Utils
{
    using System;

    /// <summary>
    /// A directory action; Start runs it on the calling thread.
    /// </summary>
    public interface IDirectoryAction
    {
        /// <summary>
        /// Raised after each file with the progress in percent (0 to 100).
        /// </summary>
        event EventHandler<double> ProgressChanged;

        /// <summary>
        /// Progress in percent (0 to 100).
        /// </summary>
        double Progress { get; }

        /// <summary>
        /// Runs the action; throws OperationCanceledException when cancelled.
        /// </summary>
        void Start();
    }
}
