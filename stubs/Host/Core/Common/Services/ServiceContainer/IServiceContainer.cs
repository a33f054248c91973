// Stand-in for the host application's plug-in API: not the real product.
namespace Maps.Common.Services.ServiceContainer
{
    using Maps.Plugins.Interfaces;

    /// <summary>
    /// The host's service container, reached through MapsServices.
    /// </summary>
    public interface IServiceContainer : IServiceLocator
    {
        /// <summary>
        /// Adds a service instance; it is found by every type it is.
        /// </summary>
        void AddService(object service);
    }
}
