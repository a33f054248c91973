// Stand-in for the analytics device interface (FDI): not the real product.
using System;

namespace Fdi.Interface.Dataset.Parameters
{
    /// <summary>Id of the layer the dataset belongs to.</summary>
    public interface IExternalDatasetId : IDataSetParameter
    {
        Guid Value { get; set; }
    }
}
