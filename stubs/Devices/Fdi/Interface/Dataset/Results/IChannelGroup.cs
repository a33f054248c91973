// Stand-in for the analytics device interface (FDI): not the real product.
using System;

namespace Fdi.Interface.Dataset.Results
{
    public interface IChannelGroup
    {
        string DisplayName { get; }

        Guid Guid { get; }
    }
}
