// Stand-in shared by the device stand-ins (FDI devices, Velox): not the real product.
using System;
using System.Collections.Generic;
using System.Linq;
using Fdi.Interface.Dataset.Parameters;

namespace Maps.Stubs.Devices
{
    /// <summary>
    /// The twelve dataset parameters with plain defaults (lengths in meters, times in seconds).
    /// A device without dataset parameters marks them all unavailable.
    /// </summary>
    public class StandInParameters : IDataSetParameters
    {
        private readonly NumberParameter dwellTime = new NumberParameter("Dwell time", 1e-5, 1e-7, 1);
        private readonly ElementsParameter elements = new ElementsParameter();
        private readonly TextParameter acquisitionMode = new TextParameter("Acquisition mode", "Mapping", "Mapping", "Points", "Grid", "Centroid (beta)");
        private readonly NumberParameter xRaySpacing = new NumberParameter("X-ray spacing", 1e-6, 1e-9, 1e-3);
        private readonly NumberParameter grainSize = new NumberParameter("Grain size", 1e-6, 0, 1e-3);
        private readonly NumberParameter bseThreshold = new NumberParameter("BSE threshold", 0.2, 0, 1);
        private readonly NumberParameter tileImageHfw = new NumberParameter("Tile image HFW", 1e-4, 1e-7, 1e-1);
        private readonly IdParameter externalDatasetId = new IdParameter();
        private readonly NumberParameter bseDwellTime = new NumberParameter("BSE dwell time", 1e-6, 1e-8, 1);
        private readonly NumberParameter bseHighVoltage = new NumberParameter("BSE high voltage", 20000, 200, 30000);
        private readonly TextParameter systemType = new TextParameter("System type", "SEM");
        private readonly TextParameter processingRecipe = new TextParameter("Processing recipe", string.Empty);

        public StandInParameters(bool isAvailable)
        {
            dwellTime.IsAvailable = elements.IsAvailable = acquisitionMode.IsAvailable = xRaySpacing.IsAvailable = isAvailable;
            grainSize.IsAvailable = bseThreshold.IsAvailable = tileImageHfw.IsAvailable = externalDatasetId.IsAvailable = isAvailable;
            bseDwellTime.IsAvailable = bseHighVoltage.IsAvailable = systemType.IsAvailable = processingRecipe.IsAvailable = isAvailable;
        }

        public IDwellTime DwellTime => dwellTime;

        public IElements Elements => elements;

        public IAcquisitionMode AcquisitionMode => acquisitionMode;

        public IXRaySpacing XRaySpacing => xRaySpacing;

        public IGrainSize GrainSize => grainSize;

        public IBseThreshold BseThreshold => bseThreshold;

        public ITileImageHFW TileImageHfw => tileImageHfw;

        public IExternalDatasetId ExternalDatasetId => externalDatasetId;

        public IBseDwellTime BseDwellTime => bseDwellTime;

        public IBseHighVoltage BseHighVoltage => bseHighVoltage;

        public ISystemType SystemType => systemType;

        public IProcessingRecipe ProcessingRecipe => processingRecipe;

        /// <summary>
        /// The hint of the first available parameter that is not valid, or null. The grid mode does not use the
        /// grain size, the centroid mode not the X-ray spacing.
        /// </summary>
        public string FirstInvalidHint => All.Where(p => p.IsAvailable && !p.IsValid && IsUsed(p)).Select(p => p.IsValidHint).FirstOrDefault();

        private IEnumerable<IDataSetParameter> All => new IDataSetParameter[]
        {
            dwellTime, elements, acquisitionMode, xRaySpacing, grainSize, bseThreshold, tileImageHfw,
            externalDatasetId, bseDwellTime, bseHighVoltage, systemType, processingRecipe
        };

        private bool IsUsed(IDataSetParameter parameter) =>
            !(parameter == grainSize && acquisitionMode.Value == "Grid") && !(parameter == xRaySpacing && acquisitionMode.Value == "Centroid (beta)");

        public void CopyFrom(IDataSetParameters other)
        {
            dwellTime.Value = other.DwellTime.Value;
            elements.SetElements(other.Elements.GetElements().ToList());
            acquisitionMode.Value = other.AcquisitionMode.Value;
            xRaySpacing.Value = other.XRaySpacing.Value;
            grainSize.Value = other.GrainSize.Value;
            bseThreshold.Value = other.BseThreshold.Value;
            tileImageHfw.Value = other.TileImageHfw.Value;
            externalDatasetId.Value = other.ExternalDatasetId.Value;
            bseDwellTime.Value = other.BseDwellTime.Value;
            bseHighVoltage.Value = other.BseHighVoltage.Value;
            systemType.Value = other.SystemType.Value;
            processingRecipe.Value = other.ProcessingRecipe.Value;
        }

        /// <summary>Raised when any parameter's validity changes, and when the acquisition mode changes.</summary>
        public event EventHandler ValidityChanged
        {
            add
            {
                foreach (var parameter in All)
                {
                    parameter.IsValidChanged += value;
                }

                acquisitionMode.ValueChanged += value;
            }

            remove
            {
                foreach (var parameter in All)
                {
                    parameter.IsValidChanged -= value;
                }

                acquisitionMode.ValueChanged -= value;
            }
        }
    }
}
