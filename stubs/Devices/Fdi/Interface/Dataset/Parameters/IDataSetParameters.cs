// Stand-in for the analytics device interface (FDI): not the real product.
namespace Fdi.Interface.Dataset.Parameters
{
    /// <summary>The twelve parameters of a dataset; none is null.</summary>
    public interface IDataSetParameters
    {
        IDwellTime DwellTime { get; }

        IElements Elements { get; }

        IAcquisitionMode AcquisitionMode { get; }

        IXRaySpacing XRaySpacing { get; }

        IGrainSize GrainSize { get; }

        IBseThreshold BseThreshold { get; }

        ITileImageHFW TileImageHfw { get; }

        IExternalDatasetId ExternalDatasetId { get; }

        IBseDwellTime BseDwellTime { get; }

        IBseHighVoltage BseHighVoltage { get; }

        ISystemType SystemType { get; }

        IProcessingRecipe ProcessingRecipe { get; }

        /// <summary>Copies every value from the other parameters.</summary>
        void CopyFrom(IDataSetParameters other);
    }
}
