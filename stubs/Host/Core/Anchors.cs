// Stand-in for the host application's plug-in API: not the real product.
// Namespaces that src imports but takes no type from; each holds one internal marker so that
// it exists.
namespace Maps.Plugins.Data.DataTypes
{
    internal static class NamespaceMarker
    {
    }
}

namespace Maps.Plugins.Data.FlatfieldCorrection
{
    internal static class NamespaceMarker
    {
    }
}

namespace Maps.Plugins.Data.Layers
{
    internal static class NamespaceMarker
    {
    }
}

namespace Maps.Plugins.Data.Layers.StitchedLayer
{
    internal static class NamespaceMarker
    {
    }
}

namespace Maps.Plugins.Data.Models
{
    internal static class NamespaceMarker
    {
    }
}

namespace Maps.Plugins.Interfaces.Data.ImagingData
{
    internal static class NamespaceMarker
    {
    }
}

namespace Maps.Plugins.Interfaces.Data.Layer
{
    internal static class NamespaceMarker
    {
    }
}

namespace Maps.Plugins.Interfaces.Services.ConfigurationService
{
    internal static class NamespaceMarker
    {
    }
}

namespace Maps.Plugins.Interfaces.Services.CoordinateServices.IntialConsistency
{
    internal static class NamespaceMarker
    {
    }
}

namespace Maps.Plugins.Interfaces.Services.TileManientanceService
{
    internal static class NamespaceMarker
    {
    }
}

namespace Maps.Plugins.Services.AnnotationService
{
    internal static class NamespaceMarker
    {
    }
}

namespace Maps.Plugins.Services.ProjectDatabase.DataTransportObject
{
    internal static class NamespaceMarker
    {
    }
}

namespace Maps.Plugins.Services.TileLayerList
{
    internal static class NamespaceMarker
    {
    }
}

namespace Maps.Common.Utils.Extensions
{
    internal static class NamespaceMarker
    {
    }
}

namespace Maps.Common.Utils.Nunit
{
    internal static class NamespaceMarker
    {
    }
}
