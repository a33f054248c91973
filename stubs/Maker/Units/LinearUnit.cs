// Stand-in for the maker's unit library (linear units): not the real product.
namespace Fei.Applications.Perseus.Base.Types
{
    /// <summary>Units a <see cref="Length"/> can be given in or read in.</summary>
    public enum LinearUnit
    {
        Meters,
        Millimeters,
        Micrometers,
        Nanometers
    }
}
