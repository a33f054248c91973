// Stand-in for the analytics device library (FDI utilities): not the real product.
using Maps.Analytics.Velox;

namespace Fdi.Utils
{
    /// <summary>TIFF tag helpers of the device library; the same work as the Velox TiffUtilities.</summary>
    public static class FdiUtilities
    {
        public static bool AreTiffTagsAvailable(string sourceImagePath) => TiffUtilities.AreTiffTagsAvailable(sourceImagePath);

        public static bool CopyVeloxTiffTags(string sourceImagePath, string targetImagePath) =>
            TiffUtilities.CopyVeloxTiffTags(sourceImagePath, targetImagePath);
    }
}
