// Stand-in for the analytics device drivers (FDI): not the real product.
using Fdi.Interface.ApplicationLogger;
using Maps.Stubs.Devices;

namespace Fdi.Velox.FdiModel
{
    /// <summary>The Velox device through FDI: no dataset parameters, no queuing, no cloning.</summary>
    public class Fdi : StandInFdi
    {
        public Fdi(IApplicationLogger logger)
            : base(logger, "Velox", false, false, false)
        {
        }
    }
}
