using Maps.Analytics.Plugin.Services.FdiDiscoveryService.FdiDefinitionModel;
using System;
using System.Collections.Generic;

namespace Maps.Analytics.Plugin.Services.FdiDiscoveryService
{
    /// <summary>
    /// A service to discover FDI providers
    /// </summary> 
    public interface IFdiDiscoveryService 
    {
        /// <summary>
        /// Gets a collection of all available FDI Definitions
        /// </summary>
        IEnumerable<FdiDefinition> AvailableFdiProviders { get; }

        /// <summary>
        /// Occurs when the available fdi providers has changed.
        /// </summary>
        event EventHandler AvailableFdiProvidersChanged;
    }
}
