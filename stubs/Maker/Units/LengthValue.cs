// Stand-in for the maker's unit library (plug-in side plain value): not the real product.
namespace Fei.Types
{
    /// <summary>A plain length in meters.</summary>
    public struct LengthValue
    {
        public LengthValue(double meters)
        {
            Meters = meters;
        }

        public double Meters { get; }
    }
}
