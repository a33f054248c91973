// Stand-in for the Velox analytics library: not the real product.
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Maps.Analytics.Velox.Interface.Dataset.Results
{
    /// <summary>A channel's description; its colour is a System.Drawing colour, not a WPF one.</summary>
    public interface IChannelMetadata
    {
        string Name { get; }

        Color Color { get; }

        bool IsAdditive { get; }

        IDictionary<string, object> Metadata { get; }

        Guid ChannelGroupGuid { get; }
    }
}
