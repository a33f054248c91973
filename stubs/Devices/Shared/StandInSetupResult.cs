// Stand-in shared by the device stand-ins (FDI devices, Velox): not the real product.
using Fdi.Interface.Dataset;
using Maps.Analytics.Velox.Interface.Dataset;

namespace Maps.Stubs.Devices
{
    public class StandInSetupResult : ISetupResult, IVeloxSetupResult
    {
        public StandInSetupResult(int? resolutionWidth, int? resolutionHeight)
        {
            ResolutionWidth = resolutionWidth;
            ResolutionHeight = resolutionHeight;
        }

        public int? ResolutionWidth { get; }

        public int? ResolutionHeight { get; }
    }
}
