// Stand-in shared by the device stand-ins (FDI devices, Velox): not the real product.
using System;
using System.Collections.Generic;
using Fdi.Interface.Dataset;
using Maps.Analytics.Velox.Model.DatasetModel;
using FdiResults = Fdi.Interface.Dataset.Results;
using VeloxResults = Maps.Analytics.Velox.Interface.Dataset.Results;

namespace Maps.Stubs.Devices
{
    /// <summary>One written channel image of one tile.</summary>
    public class StandInImageResult : FdiResults.IImageResult, VeloxResults.IImageResult
    {
        private static readonly StandInResultFile[] NoFiles = new StandInResultFile[0];

        public StandInImageResult(string imagePath, Guid channelId, IAcquisitionParameters tile, IDictionary<string, object> metadata)
        {
            ImagePath = imagePath;
            ChannelId = channelId;
            AcquisitionParameters = new StandInTile(tile.X, tile.Y, tile.Z, tile.InputImageFiles);
            Metadata = metadata;
        }

        public Guid Id { get; } = Guid.NewGuid();

        public string ImagePath { get; }

        public Guid ChannelId { get; }

        public IAcquisitionParameters AcquisitionParameters { get; }

        VeloxAcquisitionParameters VeloxResults.IImageResult.AcquisitionParameters =>
            new VeloxAcquisitionParameters { X = AcquisitionParameters.X, Y = AcquisitionParameters.Y, Z = AcquisitionParameters.Z };

        public IDictionary<string, object> Metadata { get; }

        public IReadOnlyList<FdiResults.IResultFile> ExtraFiles => NoFiles;

        IReadOnlyList<VeloxResults.IResultFile> VeloxResults.IImageResult.ExtraFiles => NoFiles;
    }
}
