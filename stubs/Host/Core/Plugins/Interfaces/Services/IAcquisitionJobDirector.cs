// Stand-in for the host application's plug-in API: not the real product.
namespace Maps.Plugins.Interfaces.Services
{
    using Maps.Common.PerseusBase;

    /// <summary>
    /// The director of the microscope's acquisition jobs.
    /// </summary>
    public interface IAcquisitionJobDirector : IJobDirector
    {
    }
}
