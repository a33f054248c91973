// Stand-in shared by the device stand-ins (FDI devices, Velox): not the real product.
using System;
using Fdi.Interface.Dataset.Parameters;

namespace Maps.Stubs.Devices
{
    public class IdParameter : StandInParameter<Guid>, IExternalDatasetId
    {
        public IdParameter()
            : base(Guid.Empty)
        {
        }
    }
}
