// Stand-in for the Velox analytics library: not the real product.
using System;

namespace Maps.Analytics.Velox.Interface.Exceptions
{
    public class VeloxConnectionException : Exception
    {
    }
}
