// Stand-in for the host application's plug-in API: not the real product.
namespace Maps.Common.Utils
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Threading;

    /// <summary>
    /// Directory copy and delete actions over System.IO.
    /// </summary>
    public class DirectoryActionFactory : IDirectoryActionFactory
    {
        public IDirectoryAction CreateDirectoryCopier(string sourceDirectory, string targetDirectory, CancellationToken cancellationToken, IEnumerable<string> filesToIgnore)
        {
            var ignored = new HashSet<string>(filesToIgnore ?? Enumerable.Empty<string>(), StringComparer.OrdinalIgnoreCase);
            return new DirectoryAction(cancellationToken, () =>
            {
                var files = Directory.GetFiles(sourceDirectory, "*", SearchOption.AllDirectories)
                                     .Where(f => !ignored.Contains(Path.GetFileName(f)))
                                     .ToList();
                Directory.CreateDirectory(targetDirectory);
                return files.Select(f => (Action)(() =>
                {
                    var target = Path.Combine(targetDirectory, f.Substring(sourceDirectory.Length).TrimStart('\\', '/'));
                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                    File.Copy(f, target, true);
                })).ToList();
            });
        }

        public IDirectoryAction CreateDirectoryDeleter(string directory, CancellationToken cancellationToken)
        {
            return new DirectoryAction(cancellationToken, () =>
            {
                if (!Directory.Exists(directory))
                {
                    return new List<Action>();
                }

                var steps = Directory.GetFiles(directory, "*", SearchOption.AllDirectories)
                                     .Select(f => (Action)(() => File.Delete(f)))
                                     .ToList();
                steps.Add(() => Directory.Delete(directory, true));
                return steps;
            });
        }

        private class DirectoryAction : IDirectoryAction
        {
            private readonly CancellationToken cancellationToken;
            private readonly Func<List<Action>> plan;

            public DirectoryAction(CancellationToken cancellationToken, Func<List<Action>> plan)
            {
                this.cancellationToken = cancellationToken;
                this.plan = plan;
            }

            public event EventHandler<double> ProgressChanged;

            public double Progress { get; private set; }

            public void Start()
            {
                var steps = plan();
                for (var i = 0; i < steps.Count; i++)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    steps[i]();
                    Progress = 100.0 * (i + 1) / steps.Count;
                    ProgressChanged?.Invoke(this, Progress);
                }

                Progress = 100.0;
            }
        }
    }
}
