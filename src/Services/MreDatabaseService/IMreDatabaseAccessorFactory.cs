/*
 * Supplies IMreDatabaseAccessor instances through a single Create method.
 */
namespace Maps.Analytics.Plugin.Services.MreDatabaseService
{
    public interface IMreDatabaseAccessorFactory
    {
        IMreDatabaseAccessor Create();
    }
}
