// Stand-in for the host application's plug-in API: not the real product.
namespace Maps.Plugins.Interfaces.Services
{
    /// <summary>
    /// Takes the job engines plug-ins offer to the job directors.
    /// </summary>
    public interface IAddJobEngineService
    {
        void AddJobEngine(IJobEngine jobEngine);
    }
}
