/*
 * Reads a pyramid definition file into PyramidParameters inside the scope from
 * CultureBlock.UseInvariantCulture, which the using ends even when the read throws.
 */
using Maps.Common.Pyramid;
using Maps.Common.Utils;

namespace Maps.Analytics.Plugin.Services.NanominAppService
{
    internal class ImagePyramidReader : IImagePyramidReader
    {
        public ImagePyramid.PyramidParameters ReadPyramid(string pyramidPath)
        {
            using (CultureBlock.UseInvariantCulture())
            {
                return ImagePyramid.ReadDefinitionFile(pyramidPath);
            }
        }
    }
}
