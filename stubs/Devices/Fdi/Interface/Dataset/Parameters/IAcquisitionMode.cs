// Stand-in for the analytics device interface (FDI): not the real product.
using System.Collections.Generic;

namespace Fdi.Interface.Dataset.Parameters
{
    public interface IAcquisitionMode : IDataSetParameter
    {
        string Value { get; set; }

        IList<string> GetAvailableAcquisitionModes();
    }
}
