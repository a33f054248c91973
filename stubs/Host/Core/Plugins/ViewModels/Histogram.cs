// Stand-in for the host application's plug-in API: not the real product.
namespace Maps.Plugins.ViewModels
{
    /// <summary>
    /// The grey-level histogram of an 8-bit image: Counts[g] pixels have grey level g.
    /// </summary>
    public class Histogram
    {
        public Histogram(long[] counts)
        {
            Counts = counts;
        }

        public long[] Counts { get; }
    }
}
