// Stand-in for the host application's plug-in API: not the real product.
namespace Maps.Plugins.Interfaces.Services
{
    using Maps.Common.PerseusBase;

    /// <summary>
    /// The director of processing jobs (stitching, exports), which run beside acquisition.
    /// </summary>
    public interface IProcessingJobDirector : IJobDirector
    {
    }
}
