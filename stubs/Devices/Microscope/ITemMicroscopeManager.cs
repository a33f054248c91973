// Stand-in for the microscope managers (host microscope API, TEM manager): not the real product.
using System.Collections.Generic;
using Maps.Plugins.Interfaces;

namespace Fei.Applications.Perseus.Plugin.TEM.Manager
{
    /// <summary>A (S)TEM microscope: it also scans at a choice of resolutions.</summary>
    public interface ITemMicroscopeManager : IMicroscopeManager
    {
        IEnumerable<ScanResolution> GetAvailableResolutions();
    }
}
