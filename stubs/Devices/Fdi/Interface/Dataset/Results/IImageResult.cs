// Stand-in for the analytics device interface (FDI): not the real product.
using System;
using System.Collections.Generic;

namespace Fdi.Interface.Dataset.Results
{
    /// <summary>One image of one channel for one tile.</summary>
    public interface IImageResult
    {
        string ImagePath { get; }

        Guid ChannelId { get; }

        IAcquisitionParameters AcquisitionParameters { get; }

        IDictionary<string, object> Metadata { get; }

        IReadOnlyList<IResultFile> ExtraFiles { get; }
    }
}
