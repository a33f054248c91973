/*
 * Links fiducial layer data to a sample area by Guid and to a fiducial number.
 */
using System;

namespace Maps.Analytics.Plugin.Services.AnalyticsLayerDataService.DataTypes
{
    public interface IMineralogyFiducialLayerData
    {
        Guid SampleAreaId { get; set; }

        int FiducialId { get; set; }
    }
}
