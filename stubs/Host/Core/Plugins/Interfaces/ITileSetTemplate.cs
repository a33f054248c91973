// Stand-in for the host application's plug-in API: not the real product.
namespace Maps.Plugins.Interfaces
{
    /// <summary>
    /// Stored acquisition settings a new tile set can start from.
    /// </summary>
    public interface ITileSetTemplate
    {
        string DisplayName { get; }
    }
}
