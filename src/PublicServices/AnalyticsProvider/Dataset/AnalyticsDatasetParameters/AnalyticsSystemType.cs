/*
 * Wraps the system-type parameter, keeping a typed reference so the string Value reads and writes
 * go directly to the FDI object.
 */
using Fdi.Interface.Dataset.Parameters;
using Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.Dataset.AnalyticsDatasetParameters;
using System;

namespace Maps.Analytics.Plugin.PublicServices.AnalyticsProvider.Dataset.AnalyticsDatasetParameters
{
    /// <summary>
    /// Analytics wrapper for FDI dataset System Type Parameters
    /// </summary>
    public class AnalyticsSystemType : AnalyticsDatasetParameter, IAnalyticsSystemType
    {
        /// <summary>
        /// This is the same object held by the base class; keeping it typed here avoids a cast on
        /// each access.
        /// </summary>
        private readonly ISystemType fdiSystemType;
        public string Value { get => fdiSystemType.Value; set => fdiSystemType.Value = value; }

        public AnalyticsSystemType(ISystemType fdiSystemType) : base(fdiSystemType)
        {
            this.fdiSystemType = fdiSystemType;
        }
    }
}
