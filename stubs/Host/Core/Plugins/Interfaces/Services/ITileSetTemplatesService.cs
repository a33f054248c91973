// Stand-in for the host application's plug-in API: not the real product.
namespace Maps.Plugins.Interfaces.Services
{
    using System.Collections.Generic;

    public interface ITileSetTemplatesService
    {
        IEnumerable<ITileSetTemplate> Templates { get; }
    }
}
