// Stand-in for the analytics device interface (FDI): not the real product.
namespace Fdi.Interface.Dataset.Parameters
{
    /// <summary>Name of the processing recipe.</summary>
    public interface IProcessingRecipe : IDataSetParameter
    {
        string Value { get; set; }
    }
}
