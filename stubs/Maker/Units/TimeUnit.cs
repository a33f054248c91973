// Stand-in for the maker's unit library (time units): not the real product.
namespace Fei.Types
{
    /// <summary>Units a <see cref="Dwell"/> can be given in or read in.</summary>
    public enum TimeUnit
    {
        Seconds,
        Milliseconds,
        Microseconds,
        Nanoseconds
    }
}
