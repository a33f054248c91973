// Stand-in for the maker's report types (pixel size): not the real product.
using Fei.Types;

namespace Fei.Applications.NanoMineral.Report.Types
{
    /// <summary>A pixel size in micrometers per pixel.</summary>
    public class MicronsPerPixel : StronglyTypedDouble<MicronsPerPixel>
    {
    }
}
