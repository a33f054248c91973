/*
 * Converts a given path string into a UNC path string.
 */
namespace Maps.Analytics.Plugin.Common
{
    public interface INetworkToUncPathConverter
    {
        string Convert(string originalPath);
    }
}
