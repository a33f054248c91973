// Stand-in for the analytics device interface (FDI): not the real product.
using System;

namespace Fdi.Interface.Exceptions
{
    /// <summary>The device could not be connected.</summary>
    public class FdiConnectException : Exception
    {
    }
}
