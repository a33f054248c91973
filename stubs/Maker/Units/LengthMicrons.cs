// Stand-in for the maker's report types (length in micrometers): not the real product.
using Fei.Types;

namespace Fei.Applications.NanoMineral.Report.Types
{
    /// <summary>A length in micrometers.</summary>
    public class LengthMicrons : StronglyTypedDouble<LengthMicrons>
    {
    }
}
