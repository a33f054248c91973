// Stand-in for the Velox analytics library: not the real product.
namespace Maps.Analytics.Velox.Model.DatasetModel
{
    /// <summary>The tile to acquire.</summary>
    public class VeloxAcquisitionParameters
    {
        public int X { get; set; }

        public int Y { get; set; }

        public int Z { get; set; }
    }
}
