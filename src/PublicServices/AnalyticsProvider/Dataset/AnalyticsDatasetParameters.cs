namespace Maps.Analytics.Plugin.PublicServices.AnalyticsProvider.Dataset
{
    using System;
    using Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.Dataset.AnalyticsDatasetParameters;

    using Fdi.Interface.v1.Dataset.Parameters;

    /// <summary>
    /// Represents an accessor object for an FDI DataSet's DataSetParameters.
    /// </summary>
    public class AnalyticsDatasetParameters : IAnalyticsDatasetParameters
    {
        /// <summary>
        /// Gets the DwellTime parameter of an FDI DataSet.
        /// </summary>
        public IAnalyticsDwellTime DwellTime { get; private set; }

        /// <summary>
        /// Gets the Elements parameter of an FDI DataSet.
        /// </summary>
        public IAnalyticsElements Elements { get; private set; }

        /// <summary>
        /// Gets the AcquisitionMode parameter of an FDI DataSet.
        /// </summary>
        public IAnalyticsAcquisitionMode AcquisitionMode { get; private set; }

        /// <summary>
        /// Gets the XRaySpacing parameter of an FDI DataSet.
        /// </summary>
        public IAnalyticsXRaySpacing XRaySpacing { get; private set; }

        /// <summary>
        /// Gets the GrainSize parameter of an FDI DataSet.
        /// </summary>
        public IAnalyticsGrainSize GrainSize { get; private set; }

        /// <summary>
        /// Gets the BseThreshold parameter of an FDI DataSet.
        /// </summary>
        public IAnalyticsBseThreshold BseThreshold { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="AnalyticsDatasetParameters"/> class.
        /// </summary>
        /// <param name="fdiDataSetParameters">FDI DataSet parameters</param>
        public AnalyticsDatasetParameters(IDataSetParameters fdiDataSetParameters)
        {
            // A null argument fails fast, before any of its sub-parameters are read.
            if (fdiDataSetParameters == null)
            {
                // NullReferenceException is thrown, not ArgumentNullException, so callers catching
                // by type must expect it.
                throw new NullReferenceException("fdi data set parameters passed were null when expected not to be.");
            }

            // A parameter that is unavailable at construction leaves its property null; it is
            // never created later, even if its availability changes afterwards.
            if (fdiDataSetParameters.DwellTime.IsAvailable)
            {
                this.DwellTime = new AnalyticsDwellTime(fdiDataSetParameters.DwellTime);
            }

            if (fdiDataSetParameters.Elements.IsAvailable)
            {
                this.Elements = new AnalyticsElements(fdiDataSetParameters.Elements);
            }

            if (fdiDataSetParameters.AcquisitionMode.IsAvailable)
            {
                this.AcquisitionMode = new AnalyticsAcquisitionMode(fdiDataSetParameters.AcquisitionMode);
            }

            if (fdiDataSetParameters.XRaySpacing.IsAvailable)
            {
                this.XRaySpacing = new AnalyticsXRaySpacing(fdiDataSetParameters.XRaySpacing);
            }

            if (fdiDataSetParameters.GrainSize.IsAvailable)
            {
                this.GrainSize = new AnalyticsGrainSize(fdiDataSetParameters.GrainSize);
            }

            // Each sub-parameter is read without a null check, so a null sub-parameter throws
            // NullReferenceException here.
            if (fdiDataSetParameters.BseThreshold.IsAvailable)
            {
                this.BseThreshold = new AnalyticsBseThreshold(fdiDataSetParameters.BseThreshold);
            }
        }
    }
}
