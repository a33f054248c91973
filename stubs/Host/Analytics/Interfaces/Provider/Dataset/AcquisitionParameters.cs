// Stand-in for the host application's analytics API: not the real product.
using System.Collections.Generic;

namespace Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.Dataset
{
    /// <summary>
    /// Where the host acquires a tile (its X, Y, Z index) and the images it has taken there.
    /// </summary>
    public class AcquisitionParameters
    {
        public int X { get; set; }

        public int Y { get; set; }

        public int Z { get; set; }

        /// <summary>The host's own images of this tile; empty unless the host adds some.</summary>
        public List<ImageInfo> CoreImages { get; set; } = new List<ImageInfo>();
    }
}
