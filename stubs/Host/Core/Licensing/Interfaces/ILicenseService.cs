// Stand-in for the host application's plug-in API: not the real product.
namespace Maps.Licensing.Interfaces
{
    /// <summary>
    /// Answers which licence options are activated.
    /// </summary>
    public interface ILicenseService
    {
        ILicenseOption GetLicense(LicenseOptionName optionName);
    }
}
