// Stand-in for the host application's plug-in API: not the real product.
namespace Maps.Plugins.Interfaces
{
    /// <summary>
    /// A state of the application a plug-in may start in; the plug-in gives none.
    /// </summary>
    public interface IApplicationState
    {
        string Name { get; }
    }
}
