// Stand-in for the host application's plug-in API: not the real product.
namespace Maps.Plugins.Interfaces
{
    using Maps.Common.PerseusBase;

    /// <summary>
    /// A job for the job director's queue.
    /// </summary>
    public interface IJob
    {
        JobState JobState { get; set; }

        string ErrorMessage { get; set; }
    }
}
