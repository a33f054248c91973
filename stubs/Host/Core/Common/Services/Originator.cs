// Stand-in for the host application's plug-in API: not the real product.
namespace Maps.Common.Services
{
    /// <summary>
    /// Names of the parts of the application that write to the log.
    /// </summary>
    public static class Originator
    {
        public const string Plugin = "Plugin";
        public const string AnalyticsPlugin = "AnalyticsPlugin";
        public const string DigitalAutofocus = "DigitalAutofocus";
    }
}
