// Stand-in for the analytics device drivers (FDI): not the real product.
using System;
using Fdi.Interface.ApplicationLogger;
using ImageProcessing.SampleSegmentation;
using Maps.Stubs.Devices;

namespace Fdi.Bruker.FdiModel.DatasetModel
{
    /// <summary>An EDS dataset; the plug-in hands it the segmentation settings before each acquisition.</summary>
    public class Dataset : StandInDataset
    {
        public Dataset(Guid id, string folder, StandInHealthCheck health, IApplicationLogger logger, string originator)
            : base(id, folder, true, health, logger, originator)
        {
        }

        public SampleSegmentationSettings SegmentationSettings { get; set; }
    }
}
