// Stand-in for the host application's plug-in API: not the real product.
namespace Maps.Plugins.Interfaces
{
    public enum ApplySettingsResult
    {
        Success
    }
}
