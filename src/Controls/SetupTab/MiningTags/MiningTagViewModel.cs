/*
 * Backs one mining tag of a layer's data for editing. Subclasses supply Getter and Setter against
 * the layer data; this class validates writes, tracks the tag in the layer data's ValidationErrors
 * and keeps a suggestion list. A write to TagValue runs the validation built for the tag. A
 * failure adds the tag name to ValidationErrors and throws ValidationException before anything is
 * stored. A success removes the name, stores the value through Setter and refreshes Suggestions.
 * MiningTagViewModelBase lets callers such as a view save suggestions without knowing T.
 */
using System;
using System.Collections.ObjectModel;
using Maps.Analytics.Plugin.Common;
using Maps.Analytics.Plugin.Common.MiningTags.Validation;
using Maps.Analytics.Plugin.Services;
using Maps.Analytics.Plugin.Services.MiningTagSuggestionService;
using Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.TileLayer.LayerData;
using Maps.Plugins.ViewModels;

namespace Maps.Analytics.Plugin.Controls.SetupTab.MiningTags
{
    /// <summary>
    /// This class serve a MiningTag unique explanation. It doesn't serve as a list and there is no guarantee that it even has a value at all
    /// </summary>
    public abstract class MiningTagViewModel<T> : MiningTagViewModelBase
    {
        protected MiningTag Tag;
        private IMiningTagValidation tagValidation;

        protected IAnalyticsLayerData CurrentAnalyticsLayerData;

        /// <summary>
        /// Defines how the value, if any, should be set
        /// </summary>
        protected abstract void Setter(T newValue);

        /// <summary>
        /// Defines how the value, if any, should be retrieved
        /// </summary>
        protected abstract T Getter();

        #region Private properties

        /// <summary>
        /// The enum name is the key this tag uses in ValidationErrors.
        /// </summary>
        private string tagName => Tag.ToString();

        private IMiningTagValidationFactory miningTagValidationFactory =>
            AnalyticsServices.Get<IMiningTagValidationFactory>();

        protected IMiningTagSuggestionService MiningTagSuggestionService =>
            AnalyticsServices.Get<IMiningTagSuggestionService>();
        #endregion

        public T TagValue
        {
            get { return Getter(); }
            set
            {
                // ValidateNewValue either returns true or throws; a throw leaves the setter before
                // Setter and before the notification.
                if (ValidateNewValue(value))
                {
                    Setter(value);
                    UpdateSuggestions();
                }

                // The bound control re-reads through Getter, which may format differently from
                // what was typed; for example, a sample weight typed as "2.50" comes back as
                // "2.5".
                OnPropertyChanged(nameof(TagValue));
            }
        }

        public ObservableCollection<string> Suggestions { get; set; }

        public MiningTagViewModel(MiningTag tag, IAnalyticsLayerData currentAnalyticsLayerData)
        {
            Tag = tag;
            CurrentAnalyticsLayerData = currentAnalyticsLayerData;
            // One validation object is chosen per tag and kept for the view model's lifetime.
            tagValidation = miningTagValidationFactory.CreateValidation(tag);

            // Must come after CurrentAnalyticsLayerData is assigned, because it reads TagValue
            // through the subclass's Getter.
            UpdateSuggestions();
        }

        public override void SaveTagAsSuggestion()
        {
            // An unset value is passed to the suggestion service as null.
            MiningTagSuggestionService.AddTagSuggestion(Tag, TagValue?.ToString());
        }

        #region Private methods

        private bool ValidateNewValue(T newValue)
        {
            if (!tagValidation.Validate(newValue, out string errorReason))
            {
                AddTagToValidationErrors();
                throw new ValidationException(errorReason);
            }

            RemoveTagFromValidationError();
            return true;
        }

        private void AddTagToValidationErrors()
        {
            // The Contains check keeps the tag name in the list at most once, so the single Remove
            // below clears it.
            if (!CurrentAnalyticsLayerData.ValidationErrors.Contains(tagName))
            {
                CurrentAnalyticsLayerData.ValidationErrors.Add(tagName);
            }
        }

        private void RemoveTagFromValidationError()
        {
            CurrentAnalyticsLayerData.ValidationErrors.Remove(tagName);
        }

        protected virtual void UpdateSuggestions()
        {
            // The suggestions are looked up with the current value as text. The collection is
            // replaced rather than edited, so the property change must be raised for bindings to
            // see it.
            Suggestions = new ObservableCollection<string>(MiningTagSuggestionService.GetTagSuggestion(Tag, TagValue?.ToString()));
            OnPropertyChanged(nameof(Suggestions));
        }

        #endregion
    }

    public abstract class MiningTagViewModelBase : ViewModelBase
    {
        public abstract void SaveTagAsSuggestion();
    }
}
