// Stand-in for the host application's plug-in API: not the real product.
namespace Maps.Licensing.Interfaces
{
    /// <summary>
    /// The licence options the plug-in asks about.
    /// </summary>
    public enum LicenseOptionName
    {
        Analytics,
        SelectAnalytics_V0,
        Mineralogy,
        Mineralogy_V0,
        MineralogyAnalysis,
        IsMineralogyClassification,
        NanomineralReports,
        VeloxReporting
    }
}
