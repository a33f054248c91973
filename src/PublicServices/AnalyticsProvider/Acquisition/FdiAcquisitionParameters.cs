using System.Xml.Serialization;
using Fdi.Interface.Dataset;
using System.Collections.Generic;

namespace Maps.Analytics.Plugin.PublicServices.AnalyticsProvider.Acquisition
{
    /// <summary>
    /// Class holding parameters for analytics image stitching. Structure based on Fdi's IAcquisitionParameters interface
    /// </summary>
    public class FdiAcquisitionParameters : IAcquisitionParameters
    {
        /// <summary>
        /// Gets or sets the X dimension.
        /// </summary>
        public int X { get; set; }

        /// <summary>
        /// Gets or sets the Y dimension.
        /// </summary>
        public int Y { get; set; }

        /// <summary>
        /// Gets or sets the Z dimension.
        /// </summary>
        public int Z { get; set; }

        /// <summary>
        /// Gets or sets the input image files.
        /// </summary>
        public List<string> InputImageFiles { get; set; }
    }
}
