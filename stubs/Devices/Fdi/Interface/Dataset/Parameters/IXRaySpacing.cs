// Stand-in for the analytics device interface (FDI): not the real product.
namespace Fdi.Interface.Dataset.Parameters
{
    /// <summary>Distance between X-ray points, in meters.</summary>
    public interface IXRaySpacing : IDataSetParameter
    {
        double Value { get; set; }
    }
}
