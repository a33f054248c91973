/*
 * Reads the parameters of the image pyramid stored at a path.
 */
using Maps.Common.Pyramid;

namespace Maps.Analytics.Plugin.Services.NanominAppService
{
    public interface IImagePyramidReader
    {
        ImagePyramid.PyramidParameters ReadPyramid(string pyramidPath);
    }
}
