// Stand-in for the analytics device interface (FDI): not the real product.
using System.Collections.Generic;

namespace Fdi.Interface.Dataset.Parameters
{
    /// <summary>The chemical elements to map, by symbol.</summary>
    public interface IElements : IDataSetParameter
    {
        void SetElements(List<string> elements);

        IEnumerable<string> GetElements();
    }
}
