// Stand-in for the analytics device interface (FDI): not the real product.
using System;
using System.Collections.Generic;

namespace Fdi.Interface.Dataset.Results
{
    /// <summary>The channels and image results a dataset has acquired.</summary>
    public interface IResults
    {
        IReadOnlyList<Guid> ChannelList { get; }

        IReadOnlyDictionary<Guid, IChannelMetadata> ChannelMetadaByChannelId { get; }

        IReadOnlyList<IChannelGroup> ChannelGroupList { get; }

        /// <summary>Files of the whole dataset (not of one image).</summary>
        IReadOnlyList<IResultFile> ExtraFiles { get; }

        IImageResult GetImageResult(Guid imageResultId);

        event EventHandler ChannelListChanged;

        event EventHandler<IImageResult> ImageResultAvailable;
    }
}
