// Stand-in for the analytics device drivers (FDI): not the real product.
using System;
using Fdi.Interface.ApplicationLogger;
using Maps.Stubs.Devices;

namespace Fdi.Bruker.FdiModel
{
    /// <summary>The EDS device: dataset parameters, queuing and cloning; its datasets take segmentation settings.</summary>
    public class Fdi : StandInFdi
    {
        public Fdi(IApplicationLogger logger)
            : base(logger, "Bruker", true, true, true)
        {
        }

        protected override StandInDataset NewDataset(Guid id, string folder) =>
            new DatasetModel.Dataset(id, folder, Health, Logger, ApplicationName);
    }
}
