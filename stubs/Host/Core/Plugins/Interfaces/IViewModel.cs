// Stand-in for the host application's plug-in API: not the real product.
namespace Maps.Plugins.Interfaces
{
    /// <summary>
    /// Marks a view model the host's view lookup can show.
    /// </summary>
    public interface IViewModel
    {
    }
}
