/*
 * Holds the inputs of one queued mineralogy export: the tile layer, its stitched image layer, a
 * stitch target file name and a project export directory, all fixed at construction. Steps reach
 * these through CurrentMineralogyJob.
 */
using Maps.Common.PerseusBase;
using Maps.Plugins.Data.Job;
using Maps.Plugins.Interfaces;
using System.Runtime.Serialization;

namespace Maps.Analytics.Plugin.Jobs
{
    /// <summary>
    /// Mineralogy export job request
    /// </summary>
    [DataContract(IsReference = true)]
    [KnownType( typeof( JobBase ) ) ]
    public class MineralogyExportJob : JobBase
    {
        public string StitchJobTargetFileName { get; }
        public ITileLayer MineralogyTileLayer { get; }
        public IImageLayer MineralogyStitchedLayer { get; }
        public string MineralogyProjectExportDirectory { get; }

        /// <summary>
        /// Falls back to fixed text when no tile layer was given, so the job can still be named
        /// without dereferencing a null layer.
        /// </summary>
        public override string DisplayName =>
            MineralogyTileLayer == null ? "Exporting UNKNOWN tile set!" : $"Auto Export of {MineralogyTileLayer.DisplayName}";

        /// <summary>
        /// A new job starts queued and scheduled, can be started, does not use the microscope, and
        /// is tagged with the analytics plugin id.
        /// </summary>
        public MineralogyExportJob(ITileLayer mineralogyTileLayer, IImageLayer mineralogyStitchedLayer, string stitchJobTargetFileName, string mineralogyProjectExportDirectory)
        {
            MineralogyTileLayer = mineralogyTileLayer;
            MineralogyStitchedLayer = mineralogyStitchedLayer;
            StitchJobTargetFileName = stitchJobTargetFileName;
            MineralogyProjectExportDirectory = mineralogyProjectExportDirectory;
            PluginGuid = Properties.PluginIds.AnalyticsPlugin;
            UsesMicroscope = false;
            CanBeStarted = true;
            IsScheduled = true;
            JobState = JobState.WaitingInQueue;
        }
    }
}
