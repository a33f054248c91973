// Stand-in for the host application's services (in memory, for an example host and tests): not the real product.
namespace Maps.Plugins.Services.Host
{
    using System;
    using System.Collections.Generic;
    using Maps.Plugins.Interfaces.Services.ViewLookupService;

    /// <summary>
    /// Keeps the view factory of each view model type.
    /// </summary>
    public class ViewLookupService : IViewLookupService
    {
        public IDictionary<Type, Func<object>> Views { get; } = new Dictionary<Type, Func<object>>();

        public void RegisterView<TViewModel>(Func<object> viewFactory)
        {
            Views[typeof(TViewModel)] = viewFactory;
        }
    }
}
