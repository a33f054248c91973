/*
 * Exposes the element list of an FDI parameter by forwarding set and get calls to it, and raises
 * ElementsChanged after each set.
 */
using Fdi.Interface.Dataset.Parameters;
using Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.Dataset.AnalyticsDatasetParameters;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Maps.Analytics.Plugin.PublicServices.AnalyticsProvider.Dataset.AnalyticsDatasetParameters
{
    /// <summary>
    /// Analytics wrapper for FDI dataset Element Parameters
    /// </summary>
    public class AnalyticsElements : AnalyticsDatasetParameter, IAnalyticsElements
    {
        #region Public Event Handlers
        public event EventHandler ElementsChanged;
        #endregion

        private IElements Parameter => (IElements)FdiDataSetParameter;

        #region Public Constructors
        public AnalyticsElements(IElements fdiElements) : base(fdiElements)
        {
        }
        #endregion

        #region Public Methods
        public void SetElements(List<string> elements)
        {
            Parameter.SetElements(elements);
            // The event is raised after the FDI call returns, on every call, including one with an
            // unchanged list. If SetElements throws, no event fires.
            ElementsChanged?.Invoke(this, EventArgs.Empty);
        }

        public List<string> GetElements()
        {
            // ToList builds a new list on each call, so editing the result does not change the FDI
            // parameter. Changes must go through SetElements.
            return Parameter.GetElements().ToList();
        }
        #endregion
    }
}
