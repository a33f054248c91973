// Stand-in for the host application's plug-in API: not the real product.
namespace Maps.Licensing.Interfaces
{
    /// <summary>
    /// One licence option and whether it is activated.
    /// </summary>
    public interface ILicenseOption
    {
        LicenseOptionName Name { get; }

        bool IsActivated { get; }
    }
}
