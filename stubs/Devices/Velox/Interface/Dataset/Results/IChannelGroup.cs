// Stand-in for the Velox analytics library: not the real product.
using System;

namespace Maps.Analytics.Velox.Interface.Dataset.Results
{
    public interface IChannelGroup
    {
        string DisplayName { get; }

        Guid Guid { get; }
    }
}
