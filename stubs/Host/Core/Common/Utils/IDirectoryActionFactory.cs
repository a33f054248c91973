// Stand-in for the host application's plug-in API: not the real product.
namespace Maps.Common.Utils
{
    using System.Collections.Generic;
    using System.Threading;

    /// <summary>
    /// Creates directory copy and delete actions that report progress and can be cancelled.
    /// </summary>
    public interface IDirectoryActionFactory
    {
        /// <summary>
        /// Copies source into target (recursively), leaving out files with the given names.
        /// </summary>
        IDirectoryAction CreateDirectoryCopier(string sourceDirectory, string targetDirectory, CancellationToken cancellationToken, IEnumerable<string> filesToIgnore);

        /// <summary>
        /// Deletes the directory and everything in it.
        /// </summary>
        IDirectoryAction CreateDirectoryDeleter(string directory, CancellationToken cancellationToken);
    }
}
