// Stand-in for the Velox analytics library: not the real product.
using System;
using System.Collections.Generic;

namespace Maps.Analytics.Velox.Interface.Dataset.Results
{
    public interface IVeloxResults
    {
        IReadOnlyList<Guid> ChannelList { get; }

        IReadOnlyDictionary<Guid, IChannelMetadata> ChannelMetadataByChannelId { get; }

        IReadOnlyList<IChannelGroup> ChannelGroupList { get; }

        IReadOnlyList<IResultFile> ExtraFiles { get; }

        IImageResult GetImageResult(Guid imageResultId);

        event EventHandler ChannelListChanged;

        event EventHandler<IImageResult> ImageResultAvailable;
    }
}
