// Stand-in for the maker's math library (one BSE calibration point): not the real product.
namespace Nano.MathLib
{
    /// <summary>A measured BSE value (percent) and the calibrated value (percent) it should become.</summary>
    public class BseCalibrationMapping
    {
        public BseCalibrationMapping(double calibratedBsePercent, double measuredBsePercent)
        {
            CalibratedBsePercent = calibratedBsePercent;
            MeasuredBsePercent = measuredBsePercent;
        }

        public double CalibratedBsePercent { get; }

        public double MeasuredBsePercent { get; }
    }
}
