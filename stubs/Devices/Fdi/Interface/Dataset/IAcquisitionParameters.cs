// Stand-in for the analytics device interface (FDI): not the real product.
using System.Collections.Generic;

namespace Fdi.Interface.Dataset
{
    /// <summary>The tile to acquire and the image files it is made from.</summary>
    public interface IAcquisitionParameters
    {
        int X { get; }

        int Y { get; }

        int Z { get; }

        List<string> InputImageFiles { get; }
    }
}
