// Stand-in for the host application's plug-in API: not the real product.
namespace Maps.Plugins.Interfaces
{
    using System.Collections.Generic;

    /// <summary>
    /// Resolves services: the host hands one to each plug-in, and plug-ins offer one to others.
    /// </summary>
    public interface IServiceLocator
    {
        /// <summary>
        /// The service registered as T, or null.
        /// </summary>
        T GetService<T>() where T : class;

        /// <summary>
        /// Every service that is a T.
        /// </summary>
        IEnumerable<T> GetServices<T>() where T : class;
    }
}
