// Stand-in for the maker's unit library (plug-in side plain value): not the real product.
namespace Fei.Types
{
    /// <summary>A plain angle in radians.</summary>
    public class AngleValue
    {
        public AngleValue(double radians)
        {
            Radians = radians;
        }

        public double Radians { get; }
    }
}
