using Maps.Plugins.Interfaces.Services.ServiceLocator;
using Maps.Plugins.Services.ServiceLocator;
using System;

namespace Maps.Analytics.Plugin.Services
{
    /// <summary>
    /// Defines <see cref="AnalyticsServices" />.
    /// </summary>
    public class AnalyticsServices
    {
        /// <summary>
        /// Sets location provider. Only for use by other plugins. Call <see cref="Maps.Plugins.Services.PluginsServices.SetLocationProvider" />.
        /// </summary>
        /// <param name="locationProvider">
        /// An instance of <see cref="Func{IPluginsServiceLocator}" />.
        /// </param>
        public static void SetLocationProvider(Func<IPluginsServiceLocator> locationProvider)
        {
            // Once set, every call through Current goes through this provider instead of
            // DefaultProvider, including services registered earlier on the default locator.
            AnalyticsServices.locationProvider = locationProvider;
        }

        /// <summary>
        /// Gets the current service locator from the location provider or <see cref="DefaultProvider" />.
        /// </summary>
        public static IPluginsServiceLocator Current => locationProvider != null ? locationProvider() : DefaultProvider;

        /// <summary>
        /// Registers a singleton instance in <see cref="Current" />.
        /// </summary>
        /// <typeparam name="T">
        /// The type of the service to register as an instance.
        /// </typeparam>
        /// <param name="serviceCreator">
        /// Initialization function for the singleton service.
        /// </param>
        public static void Register<T>(Func<object> serviceCreator)
            where T : class
        {
            Current.RegisterService<T>(serviceCreator);
        }

        /// <summary>
        /// Factory that resolves a service from current <see cref="Current" />.
        /// </summary>
        /// <typeparam name="T">
        /// The type of the service to resolve.
        /// </typeparam>
        /// <returns>
        /// The registered service instance.
        /// </returns>
        public static T Get<T>()
            where T : class
        {
            return Current.GetService<T>();
        }

        /// <summary>
        /// Invokes service locators initialize function.
        /// </summary>
        public static void InitializeServices()
        {
            Current.InitializeServices();
        }

        /// <summary>
        /// The default locator is private to this class, so services registered in it are not
        /// shared with other plugins until a provider is set.
        /// </summary>
        private static readonly IPluginsServiceLocator DefaultProvider = new ServiceLocator();
        private static Func<IPluginsServiceLocator> locationProvider;
    }
}
