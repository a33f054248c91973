// Stand-in for the host application's plug-in API: not the real product.
namespace Maps.Plugins.Interfaces.Services.ServiceLocator
{
    using System;

    /// <summary>
    /// A plug-in's own service locator: services are registered as factories and created once.
    /// </summary>
    public interface IPluginsServiceLocator : IServiceLocator
    {
        /// <summary>
        /// Registers the factory of the service T; it runs on the first GetService&lt;T&gt;.
        /// </summary>
        void RegisterService<T>(Func<object> serviceCreator) where T : class;

        /// <summary>
        /// Creates every registered service not created yet.
        /// </summary>
        void InitializeServices();
    }
}
