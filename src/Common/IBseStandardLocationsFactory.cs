/*
 * Supplies new BseStandardLocations objects through a single Create method.
 */
namespace Maps.Analytics.Plugin.Common
{
    public interface IBseStandardLocationsFactory
    {
        BseStandardLocations Create();
    }
}
