// Stand-in for the analytics device interface (FDI): not the real product.
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Fdi.Interface.Dataset.Results
{
    /// <summary>A channel's description; its colour is a System.Drawing colour (R, G, B), not a WPF one.</summary>
    public interface IChannelMetadata
    {
        string Name { get; }

        Color Color { get; }

        bool IsAdditive { get; }

        IDictionary<string, object> Metadata { get; }

        Guid ChannelGroupGuid { get; }
    }
}
