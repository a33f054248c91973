namespace Maps.Analytics.Plugin.PublicServices.AnalyticsProvider.Dataset
{
    using System;

    using Fdi.Interface.v1.Dataset.Parameters;

	using Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.Dataset.AnalyticsDatasetParameters;

	/// <summary>
	/// Represents an accessor for an analytics dataset parameter
	/// </summary>
	public abstract class AnalyticsDatasetParameter : IAnalyticsDatasetParameter
	{
		/// <summary>
        /// The underlying data for an analytics dataset parameter
        /// </summary>
        protected IDataSetParameter FdiDataSetParameter;

		/// <summary>
		/// Specifies whether the parameter is available for the DataSet
		/// </summary>
		public bool IsAvailable
		{
			get
			{
				// Availability is read live from the FDI parameter, not captured at construction.
				return this.FdiDataSetParameter.IsAvailable;
			}
		}

		/// <summary>
		/// Occurs when the <see cref="P:IsAvailable"/> property changes.
		/// </summary>
		public event EventHandler IsAvailableChanged;

		/// <summary>
		/// Specifies whether the data for the DataSet is valid
		/// </summary>
		public bool IsValid
		{
			get
			{
				return this.FdiDataSetParameter.IsValid;
			}
		}

		/// <summary>
		/// Occurs when the <see cref="P:IsValid"/> property changes.
		/// </summary>
		public event EventHandler IsValidChanged;

		/// <summary>
		/// Gets the hint indicating the reason if <see cref="P:IsValid"/> returns false.
		/// </summary>
		public string IsValidHint
		{
			get
			{
				return this.FdiDataSetParameter.IsValidHint;
			}
		}

		/// <summary>
		/// Occurs when the <see cref="P:IsValidHint"/> property changes.
		/// </summary>
		public event EventHandler IsValidHintChanged;

		/// <summary>
        /// Initializes a new instance of the <see cref="AnalyticsDatasetParameter"/> class.
        /// </summary>
        /// <param name="FdiDataSetParameter">The FDI DataSet AnalyticsDatasetParameter parameter.</param>
        protected AnalyticsDatasetParameter(IDataSetParameter FdiDataSetParameter)
		{
			// Must be set before HookUpEvents, which subscribes to this instance's events.
			this.FdiDataSetParameter = FdiDataSetParameter;
			this.HookUpEvents();
		}

		/// <summary>
		/// Hooks up the propagates the events of the encapsulated data set parameter.
		/// </summary>
		private void HookUpEvents()
		{
			// Every event is re-raised with this wrapper as sender and empty args, so handlers
			// never see the FDI object. The FDI parameter keeps a reference to the wrapper through
			// these subscriptions, which are never removed.
			this.FdiDataSetParameter.IsAvailableChanged += (sender, args) => this.IsAvailableChanged?.Invoke(this, EventArgs.Empty);
			this.FdiDataSetParameter.IsValidChanged += (sender, args) => this.IsValidChanged?.Invoke(this, EventArgs.Empty);
			this.FdiDataSetParameter.IsValidHintChanged += (sender, args) => this.IsValidHintChanged?.Invoke(this, EventArgs.Empty);
		}
	}
}
