// Stand-in for the Velox analytics library: not the real product.
namespace Maps.Analytics.Velox.Interface.Dataset
{
    public interface IVeloxSetupResult
    {
        int? ResolutionWidth { get; }

        int? ResolutionHeight { get; }
    }
}
