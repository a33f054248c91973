// Stand-in for the host application's plug-in API: not the real product.
namespace Maps.Plugins.Interfaces.Services.ViewLookupService
{
    using System;

    /// <summary>
    /// Maps view model types to the views that show them. The factory returns the view
    /// (a WPF element; object keeps this API WPF-free).
    /// </summary>
    public interface IViewLookupService
    {
        void RegisterView<TViewModel>(Func<object> viewFactory);
    }
}
