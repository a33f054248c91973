// Stand-in for the host application's plug-in API: not the real product.
namespace Maps.Plugins.Services.ServiceLocator
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Maps.Plugins.Interfaces.Services.ServiceLocator;

    /// <summary>
    /// Keeps a factory per service type; each service is created on its first request and the
    /// same instance is returned after.
    /// </summary>
    public class ServiceLocator : IPluginsServiceLocator
    {
        private readonly object sync = new object();
        private readonly List<Registration> registrations = new List<Registration>();

        public void RegisterService<T>(Func<object> serviceCreator) where T : class
        {
            if (serviceCreator == null)
            {
                throw new ArgumentNullException(nameof(serviceCreator));
            }

            lock (sync)
            {
                registrations.RemoveAll(r => r.ServiceType == typeof(T));
                registrations.Add(new Registration(typeof(T), serviceCreator));
            }
        }

        public virtual T GetService<T>() where T : class
        {
            return Snapshot().FirstOrDefault(r => r.ServiceType == typeof(T))?.GetInstance() as T;
        }

        public virtual IEnumerable<T> GetServices<T>() where T : class
        {
            return Snapshot().Where(r => typeof(T).IsAssignableFrom(r.ServiceType))
                             .Select(r => r.GetInstance())
                             .OfType<T>()
                             .ToList();
        }

        /// <summary>
        /// The service types registered, in the order they were registered.
        /// </summary>
        public IList<Type> RegisteredTypes => Snapshot().Select(r => r.ServiceType).ToList();

        public void InitializeServices()
        {
            foreach (var registration in Snapshot())
            {
                registration.GetInstance();
            }
        }

        private List<Registration> Snapshot()
        {
            lock (sync)
            {
                return registrations.ToList();
            }
        }

        private class Registration
        {
            private readonly Func<object> creator;
            private object instance;
            private bool created;

            public Registration(Type serviceType, Func<object> creator)
            {
                ServiceType = serviceType;
                this.creator = creator;
            }

            public Type ServiceType { get; }

            public object GetInstance()
            {
                lock (this)
                {
                    if (!created)
                    {
                        instance = creator();
                        created = true;
                    }

                    return instance;
                }
            }
        }
    }
}
