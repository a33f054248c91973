/*
 * Builds the analytics view of a full FDI parameter set by wrapping each parameter that reports
 * itself available and leaving the others null. Availability is checked only once, in the
 * constructor. A parameter that becomes available later therefore stays null on this object, and
 * callers must null-check each property before using it. Each wrapper holds the same FDI object it
 * was built from, so values written through a wrapper change the FDI set directly.
 */
using Fdi.Interface.Dataset.Parameters;
using Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.Dataset.AnalyticsDatasetParameters;
using System;

namespace Maps.Analytics.Plugin.PublicServices.AnalyticsProvider.Dataset.AnalyticsDatasetParameters
{
    /// <summary>
    /// Analytics wrapper for FDI dataset parameters
    /// </summary>
    public class AnalyticsDatasetParameters : IAnalyticsDatasetParameters
    {
        public IAnalyticsDwellTime DwellTime { get; }
        public IAnalyticsElements Elements { get; }
        public IAnalyticsAcquisitionMode AcquisitionMode { get; }
        public IAnalyticsXRaySpacing XRaySpacing { get; }
        public IAnalyticsGrainSize GrainSize { get; }
        public IAnalyticsBseThreshold BseThreshold { get; }
        public IAnalyticsTileImageHFW TileImageHfw { get; }
        public IAnalyticsExternalDatasetId ExternalDatasetId { get; }
        public IAnalyticsBseDwellTime BseDwellTime { get; }
        public IAnalyticsBseHighVoltage BseHighVoltage { get; }
        public IAnalyticsSystemType SystemType { get; }
        public IAnalyticsProcessingRecipe ProcessingRecipe { get; }

        public AnalyticsDatasetParameters(IDataSetParameters fdiDataSetParameters)
        {
            // Rejects a null set before any member is touched; the exception raised is
            // NullReferenceException.
            if (fdiDataSetParameters == null)
            {
                throw new NullReferenceException($"fdi data set parameters passed were null when expected not to be.");
            }

            // Every member of the FDI set must be non-null, because IsAvailable is read without a
            // check. The flag alone decides whether a wrapper is made.
            if (fdiDataSetParameters.DwellTime.IsAvailable)
            {
                DwellTime = new AnalyticsDwellTime(fdiDataSetParameters.DwellTime);
            }

            if (fdiDataSetParameters.Elements.IsAvailable)
            {
                Elements = new AnalyticsElements(fdiDataSetParameters.Elements);
            }

            if (fdiDataSetParameters.AcquisitionMode.IsAvailable)
            {
                AcquisitionMode = new AnalyticsAcquisitionMode(fdiDataSetParameters.AcquisitionMode);
            }

            if (fdiDataSetParameters.XRaySpacing.IsAvailable)
            {
                XRaySpacing = new AnalyticsXRaySpacing(fdiDataSetParameters.XRaySpacing);
            }

            if (fdiDataSetParameters.GrainSize.IsAvailable)
            {
                GrainSize = new AnalyticsGrainSize(fdiDataSetParameters.GrainSize);
            }

            if (fdiDataSetParameters.BseThreshold.IsAvailable)
            {
                // Of these wrappers, only the threshold wrapper raises its own ValueChanged.
                // Subscribers can reach it through this property when it is not null.
                BseThreshold = new AnalyticsBseThreshold(fdiDataSetParameters.BseThreshold);
            }

            if (fdiDataSetParameters.TileImageHfw.IsAvailable)
            {
                // The class name spells Hfw, while the property's interface type spells HFW.
                TileImageHfw = new AnalyticsTileImageHfw(fdiDataSetParameters.TileImageHfw);
            }

            if (fdiDataSetParameters.ExternalDatasetId.IsAvailable)
            {
                ExternalDatasetId = new AnalyticsExternalDatasetId(fdiDataSetParameters.ExternalDatasetId);
            }

            if (fdiDataSetParameters.BseDwellTime.IsAvailable)
            {
                BseDwellTime = new AnalyticsBseDwellTime(fdiDataSetParameters.BseDwellTime);
            }

            if (fdiDataSetParameters.BseHighVoltage.IsAvailable)
            {
                BseHighVoltage = new AnalyticsBseHighVoltage(fdiDataSetParameters.BseHighVoltage);
            }

            if (fdiDataSetParameters.SystemType.IsAvailable)
            {
                SystemType = new AnalyticsSystemType(fdiDataSetParameters.SystemType);
            }

            if (fdiDataSetParameters.ProcessingRecipe.IsAvailable)
            {
                // This is the last of the twelve parameters. A new parameter needs both a property
                // above and a matching availability check here.
                ProcessingRecipe = new AnalyticsProcessingRecipe(fdiDataSetParameters.ProcessingRecipe);
            }
        }
    }
}
