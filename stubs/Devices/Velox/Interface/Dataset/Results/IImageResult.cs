// Stand-in for the Velox analytics library: not the real product.
using System;
using System.Collections.Generic;
using Maps.Analytics.Velox.Model.DatasetModel;

namespace Maps.Analytics.Velox.Interface.Dataset.Results
{
    public interface IImageResult
    {
        string ImagePath { get; }

        Guid ChannelId { get; }

        VeloxAcquisitionParameters AcquisitionParameters { get; }

        IDictionary<string, object> Metadata { get; }

        IReadOnlyList<IResultFile> ExtraFiles { get; }
    }
}
