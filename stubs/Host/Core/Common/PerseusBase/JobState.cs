// Stand-in for the host application's plug-in API: not the real product.
namespace Maps.Common.PerseusBase
{
    /// <summary>
    /// States of jobs, job engines and job directors.
    /// </summary>
    public enum JobState
    {
        Idle,
        Ready,
        Pending,
        WaitingInQueue,
        Starting,
        Running,
        Busy,
        Acquiring,
        Stitching,
        Paused,
        Stopped,
        Completed,
        Error
    }
}
