// Stand-in for the maker's math library (BSE calibration curve): not the real product.
namespace Nano.MathLib
{
    public interface IBseCalibrationCurve
    {
        byte GetCalibratedBse8Bit(byte measured);

        ushort GetCalibratedBse16Bit(ushort measured);
    }
}
