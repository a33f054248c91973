/*
 * Lists selectable FDI kinds; None comes first and is the default.
 */
namespace Maps.Analytics.Plugin.Common
{
    public enum FdiType
    {
        None,
        Bruker,
        Velox,
        Simulator,
    }
}
