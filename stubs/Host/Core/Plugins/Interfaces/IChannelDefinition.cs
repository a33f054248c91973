// Stand-in for the host application's plug-in API: not the real product.
namespace Maps.Plugins.Interfaces
{
    using System;

    /// <summary>
    /// One channel of a multi-channel layer.
    /// </summary>
    public interface IChannelDefinition
    {
        Guid Guid { get; set; }

        string DisplayName { get; set; }

        bool IsSelectable { get; set; }

        bool IsVisible { get; set; }
    }
}
