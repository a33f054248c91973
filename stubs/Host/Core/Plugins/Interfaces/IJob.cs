// Stand-in for the host application's plug-in API: not the real product.
namespace Maps.Plugins.Interfaces
{
    using System;
    using Maps.Common.PerseusBase;

    /// <summary>
    /// A job for the job director's queue.
    /// </summary>
    public interface IJob
    {
        Guid PluginGuid { get; }

        string DisplayName { get; }

        bool UsesMicroscope { get; }

        bool CanBeStarted { get; }

        bool IsScheduled { get; }

        JobState JobState { get; set; }

        double Progress { get; set; }

        string ErrorMessage { get; set; }
    }
}
