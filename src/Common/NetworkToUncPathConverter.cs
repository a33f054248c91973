/*
 * Rewrites a path on a mapped network drive into its UNC form using Windows shell and WNet calls.
 * Local paths, paths without a drive letter and drives the lookup cannot resolve come back
 * unchanged. For example, with X: mapped to \\host\share, X:\data\a.txt becomes
 * \\host\share\data\a.txt.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using SystemInterface.IO;

namespace Maps.Analytics.Plugin.Common
{
    public class NetworkToUncPathConverter : INetworkToUncPathConverter
    {
        [DllImport("shlwapi.dll", EntryPoint = "PathIsNetworkPath")]
        private static extern bool PathIsNetworkPath(String path);

        [DllImport("mpr.dll", EntryPoint = "WNetGetConnection", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern int WNetGetConnection([MarshalAs(UnmanagedType.LPTStr)] string localName, [MarshalAs(UnmanagedType.LPTStr)] StringBuilder remoteName, ref int length);

        public string Convert(string originalPath)
        {
            if (!PathIsNetworkPath(originalPath))
            {
                return originalPath;
            }

            return GetUncPath(originalPath);
        }

        private string GetUncPath(string originalPath)
        {
            var rootStringBuilder = new StringBuilder(512);
            // The buffer capacity of 512 characters is passed as the in/out length.
            var length = rootStringBuilder.Capacity;

            // Only the drive-letter form is resolved, so a UNC input such as \\host\share\x skips
            // this branch and is returned as is.
            if (originalPath.Length > 2 && originalPath[1] == ':')
            {
                var driveLetter = originalPath[0];
                if (driveLetter >= 'a' && driveLetter <= 'z' || driveLetter >= 'A' && driveLetter <= 'Z')
                {
                    var result = WNetGetConnection(originalPath.Substring(0, 2), rootStringBuilder, ref length);

                    // A nonzero result is a Win32 error code; the original path is returned
                    // instead of raising it.
                    if (result != 0)
                    {
                        return originalPath;
                    }

                    // Strips the root (X:\) from the full path to leave data\a.txt, then joins
                    // that to the share root.
                    var restOfUrl = Path.GetFullPath(originalPath).Substring(Path.GetPathRoot(originalPath).Length);
                    return Path.Combine(rootStringBuilder.ToString().TrimEnd(), restOfUrl);
                }
            }

            return originalPath;
        }
    }
}
