// Stand-in for the maker's math library: not the real product.
namespace Nano.Math
{
    /// <summary>Numeric helpers.</summary>
    public static class Math
    {
        /// <summary>Linear interpolation between (x0, y0) and (x1, y1) at x.</summary>
        public static double Interpolate(double x, double x0, double y0, double x1, double y1)
        {
            return x1.Equals(x0) ? y0 : y0 + (x - x0) * (y1 - y0) / (x1 - x0);
        }
    }
}
