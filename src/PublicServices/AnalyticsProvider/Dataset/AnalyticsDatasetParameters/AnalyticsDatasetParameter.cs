/*
 * Serves as the base for the analytics parameter wrappers. It keeps the FDI parameter it wraps,
 * passes that parameter's availability, validity and hint through as read-only properties, and
 * re-raises the FDI change events. Subclasses cast FdiDataSetParameter to their specific FDI type
 * to expose a typed Value.
 */
using System;
using Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.Dataset.AnalyticsDatasetParameters;

namespace Maps.Analytics.Plugin.PublicServices.AnalyticsProvider.Dataset.AnalyticsDatasetParameters
{
    /// <summary>
    /// Abstract wrapper class for Analytics dataset parameters
    /// </summary>
    public abstract class AnalyticsDatasetParameter : IAnalyticsDatasetParameter
    {
        #region Protected Fields
        /// <summary>
        /// Assigned in the constructor and read by the subclasses, which cast it to reach the typed
        /// parameter.
        /// </summary>
        protected Fdi.Interface.Dataset.Parameters.IDataSetParameter FdiDataSetParameter;
        #endregion

        #region Public Properties
        /// <summary>
        /// These properties read the FDI parameter live on every access, so they always reflect its
        /// current state.
        /// </summary>
        public bool IsAvailable => FdiDataSetParameter.IsAvailable;
        public event EventHandler IsAvailableChanged;
        public bool IsValid => FdiDataSetParameter.IsValid;
        public event EventHandler IsValidChanged;
        public string IsValidHint => FdiDataSetParameter.IsValidHint;
        public event EventHandler IsValidHintChanged;
        #endregion

        #region Public Constructors
        /// <summary>
        /// Default Constructor.
        /// </summary>
        /// <param name="fdiDataSetParameter">The fdi data set parameter to wrap as it's analytics equivalent</param>
        protected AnalyticsDatasetParameter(Fdi.Interface.Dataset.Parameters.IDataSetParameter fdiDataSetParameter)
        {
            FdiDataSetParameter = fdiDataSetParameter;

            // After this call, the FDI parameter's events hold references to this wrapper through
            // the handlers for as long as they stay subscribed.
            HookUpEvents();
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Set up event handlers
        /// </summary>
        private void HookUpEvents()
        {
            FdiDataSetParameter.IsAvailableChanged += (sender, args) =>
            {
                // Listeners receive the wrapper as sender and empty args, not the FDI event's own
                // sender and args; the same holds for the two handlers below.
                IsAvailableChanged?.Invoke(this, EventArgs.Empty);
            };

            FdiDataSetParameter.IsValidChanged += (sender, args) =>
            {
                IsValidChanged?.Invoke(this, EventArgs.Empty);
            };

            FdiDataSetParameter.IsValidHintChanged += (sender, args) =>
            {
                IsValidHintChanged?.Invoke(this, EventArgs.Empty);
            };
        }
        #endregion
    }
}
