/*
 * Exposes the Configuration object through a single read-only property.
 */
namespace Maps.Analytics.Plugin.Services.ConfigurationService
{
    public interface IConfigurationService
    {
        Configuration Configuration { get; }
    }
}
