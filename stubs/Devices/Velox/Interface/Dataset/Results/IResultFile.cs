// Stand-in for the Velox analytics library: not the real product.
namespace Maps.Analytics.Velox.Interface.Dataset.Results
{
    public interface IResultFile
    {
        string Name { get; }

        string File { get; }
    }
}
