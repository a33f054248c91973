// Stand-in for the host application's plug-in API: not the real product.
namespace Maps.Common.Services.ServiceContainer
{
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// The host's container: registered factories (created once) and added instances.
    /// </summary>
    public class ServiceContainer : Maps.Plugins.Services.ServiceLocator.ServiceLocator, IServiceContainer
    {
        private readonly List<object> added = new List<object>();

        public void AddService(object service)
        {
            lock (added)
            {
                added.Add(service);
            }
        }

        public override T GetService<T>()
        {
            return base.GetService<T>() ?? AddedServices().OfType<T>().FirstOrDefault();
        }

        public override IEnumerable<T> GetServices<T>()
        {
            return base.GetServices<T>().Concat(AddedServices().OfType<T>()).Distinct().ToList();
        }

        private List<object> AddedServices()
        {
            lock (added)
            {
                return added.ToList();
            }
        }
    }
}
