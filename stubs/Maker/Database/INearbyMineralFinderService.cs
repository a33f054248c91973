// Stand-in for the maker's NanoMineral database (finder of minerals near a spectrum): not the real product.
namespace Fei.Applications.NanoMineral.Database
{
    /// <summary>Finds the reference minerals near a measured spectrum (the plug-in calls none of it).</summary>
    public interface INearbyMineralFinderService
    {
    }
}
