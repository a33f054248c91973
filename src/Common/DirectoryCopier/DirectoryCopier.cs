/*
 * Copies a folder tree from the source to the destination fixed at construction. Copy starts a
 * recursion that, for each folder, creates the matching destination folder if it is absent, copies
 * its files, then descends into every subfolder.
 */
using System;
using System.IO;

namespace Maps.Analytics.Plugin.Common.DirectoryCopier
{
    public class DirectoryCopier : IDirectoryCopier
    {
        public DirectoryCopier(string source, string destination)
        {
            sourceDir = source;
            destinationDir = destination;
        }

        public void Copy()
        {
            CopyRecursive(sourceDir, destinationDir, true);
        }

        private void CopyRecursive(string sourceDirName, string destDirName, bool copySubDirs)
        {
            var dir = new DirectoryInfo(sourceDirName);

            if (!dir.Exists)
            {
                throw new DirectoryNotFoundException("Source directory does not exist or could not be found: " + sourceDirName);
            }

            // Subfolders are listed before the destination is created, so a new destination
            // directly inside the source is not copied into itself.
            var dirs = dir.GetDirectories();

            if (!Directory.Exists(destDirName))
            {
                Directory.CreateDirectory(destDirName);
            }

            var files = dir.GetFiles();
            foreach (var file in files)
            {
                var tempPath = Path.Combine(destDirName, file.Name);
                // With overwrite off, a file already at the destination throws IOException, and
                // files copied before it stay in place.
                file.CopyTo(tempPath, false);
            }

            if (copySubDirs)
            {
                foreach (var subdir in dirs)
                {
                    var tempPath = Path.Combine(destDirName, subdir.Name);
                    CopyRecursive(subdir.FullName, tempPath, copySubDirs);
                }
            }
        }

        private string sourceDir;
        private string destinationDir;
    }
}
