/*
 * Builds an export process for one mineralogy job, bound to a cancellation token, a local export
 * folder and a final export folder.
 */
using System.Threading;

namespace Maps.Analytics.Plugin.Jobs
{
    public interface IMineralogyExportProcessFactory
    {
        IMineralogyExportProcess Create(
            MineralogyExportJob currentMineralogyJob,
            CancellationToken cancelTrigger,
            string localExportedDir,
            string finalExportDir);
    }
}
