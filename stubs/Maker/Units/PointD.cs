// Stand-in for the maker's unit library (point of doubles): not the real product.
namespace Fei.Types
{
    /// <summary>A plain point of two doubles (stage meters where the plug-in uses it).</summary>
    public struct PointD
    {
        public PointD(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; }

        public double Y { get; }

        public override string ToString() => $"({X}, {Y})";
    }
}
