// Stand-in shared by the device stand-ins (FDI devices, Velox): not the real product.
using Fdi.Interface.Dataset.Parameters;

namespace Maps.Stubs.Devices
{
    /// <summary>A number parameter, valid within [minimum, maximum].</summary>
    public class NumberParameter : StandInParameter<double>, IDwellTime, IXRaySpacing, IGrainSize, IBseThreshold, ITileImageHFW, IBseDwellTime, IBseHighVoltage
    {
        public NumberParameter(string name, double value, double minimum, double maximum)
            : base(value, v => v >= minimum && v <= maximum ? null : $"{name} must be between {minimum} and {maximum}.")
        {
        }
    }
}
