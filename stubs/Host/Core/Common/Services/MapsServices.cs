// Stand-in for the host application's plug-in API: not the real product.
namespace Maps.Common.Services
{
    using System;
    using System.Collections.Generic;
    using Maps.Common.Services.ServiceContainer;

    /// <summary>
    /// Static access to the host's service container.
    /// </summary>
    public static class MapsServices
    {
        private static readonly IServiceContainer DefaultContainer = new ServiceContainer.ServiceContainer();
        private static Func<IServiceContainer> locationProvider;

        /// <summary>
        /// The container given by the location provider, or the default container.
        /// </summary>
        public static IServiceContainer Current => locationProvider != null ? locationProvider() : DefaultContainer;

        /// <summary>
        /// Sets where the container comes from (the host at start-up, tests with a stub).
        /// </summary>
        public static void SetLocationProvider(Func<IServiceContainer> provider)
        {
            locationProvider = provider;
        }

        public static T GetService<T>() where T : class
        {
            return Current.GetService<T>();
        }

        public static IEnumerable<T> GetServices<T>() where T : class
        {
            return Current.GetServices<T>();
        }
    }
}
