// Stand-in for the maker's unit library (plug-in side plain value): not the real product.
namespace Fei.Types
{
    /// <summary>A plain stage position: X, Y, Z in meters, R, T, B in radians; each may be absent.</summary>
    public class PositionValue
    {
        public PositionValue(double? x, double? y, double? z, double? r, double? t, double? b)
        {
            X = x;
            Y = y;
            Z = z;
            R = r;
            T = t;
            B = b;
        }

        public double? X { get; }

        public double? Y { get; }

        public double? Z { get; }

        public double? R { get; }

        public double? T { get; }

        public double? B { get; }
    }
}
