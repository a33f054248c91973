// Stand-in for the host application's licence service: not the real product.
namespace Maps.Licensing
{
    using Maps.Licensing.Interfaces;

    /// <summary>
    /// The stand-in host holds no licence: every option is refused, always.
    /// </summary>
    public class LicenseService : ILicenseService
    {
        public ILicenseOption GetLicense(LicenseOptionName optionName)
        {
            return new RefusedOption(optionName);
        }

        private class RefusedOption : ILicenseOption
        {
            public RefusedOption(LicenseOptionName name)
            {
                Name = name;
            }

            public LicenseOptionName Name { get; }

            public bool IsActivated => false;
        }
    }
}
