// Stand-in for the host application's plug-in API: not the real product.
namespace Maps.Plugins.ViewModels.Validation.Base
{
    using System.ComponentModel;
    using System.Linq;
    using Maps.Plugins.ViewModels.Validation.ErrorEntry;

    /// <summary>
    /// A view model whose validation rules are re-checked whenever a property they depend on
    /// changes. Exposes the failing rules through IDataErrorInfo and HasErrors.
    /// </summary>
    public abstract class ValidationViewModelBase : ViewModelBase, IDataErrorInfo
    {
        protected ValidationViewModelBase()
        {
            Rules = new ValidationRules();
        }

        /// <summary>
        /// The rules of this view model.
        /// </summary>
        public ValidationRules Rules { get; }

        /// <summary>
        /// True while at least one rule fails.
        /// </summary>
        public bool HasErrors => Rules.Errors.Any();

        /// <summary>
        /// The messages of all failing rules, one a line.
        /// </summary>
        public string Error => string.Join("\n", Rules.Errors.Select(e => e.Message));

        public string this[string propertyName] => Rules.Errors.FirstOrDefault(e => e.PropertyName == propertyName)?.Message;

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            foreach (var changed in Rules.Revalidate(propertyName))
            {
                base.OnPropertyChanged(changed);
            }

            if (propertyName != nameof(HasErrors))
            {
                base.OnPropertyChanged(nameof(HasErrors));
            }
        }
    }
}
