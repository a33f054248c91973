using System.Collections.Generic;
using Fdi.Interface;
using Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider;

namespace Maps.Analytics.Plugin.Services.FdiService
{
    public interface IFdiService : IAnalyticsProviderService
    {
        /// <summary>
        /// Handle to currently selected FDI
        /// </summary>
        IFdi Fdi { get; }

        /// <summary>
        /// The type of the FDI that is selected now.
        /// </summary>
        Common.FdiType CurrentFdiType { get; }

        /// <summary>
        /// List of all available FDI types
        /// </summary>
        List<Common.FdiType> AvailableFdiTypes { get; }

        /// <summary>
        /// Switches to another FDI. CloseFdi releases the current one.
        /// </summary>
        void SelectFdi(Common.FdiType newFdi);
        void CloseFdi();
    }
}
