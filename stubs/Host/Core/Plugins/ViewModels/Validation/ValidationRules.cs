// Stand-in for the host application's plug-in API: not the real product.
namespace Maps.Plugins.ViewModels.Validation
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Maps.Plugins.ViewModels.Validation.ErrorEntry;

    /// <summary>
    /// The validation rules of a view model, each bound to a property name and to the properties
    /// whose change re-checks it.
    /// </summary>
    public class ValidationRules
    {
        private readonly List<Rule> rules = new List<Rule>();

        /// <summary>
        /// Adds a rule. It counts as valid until a property it depends on changes.
        /// </summary>
        /// <param name="propertyName">The property the rule reports on.</param>
        /// <param name="dependsOn">The properties whose change re-checks the rule.</param>
        /// <param name="errorMessage">The message shown while the rule fails.</param>
        /// <param name="isValid">True while the rule holds.</param>
        public void Add(string propertyName, string[] dependsOn, Func<string> errorMessage, Func<bool> isValid)
        {
            rules.Add(new Rule(propertyName, dependsOn ?? new string[0], errorMessage, isValid));
        }

        /// <summary>
        /// The failing rules, as last checked.
        /// </summary>
        public IEnumerable<ValidationErrorEntry> Errors => rules.Where(r => r.Error != null).Select(r => r.Error);

        /// <summary>
        /// Re-checks the rules depending on the changed property; returns the names of the rules
        /// whose state changed.
        /// </summary>
        public IList<string> Revalidate(string changedProperty)
        {
            return rules.Where(r => changedProperty == null || r.DependsOn.Contains(changedProperty))
                        .Where(r => r.Check())
                        .Select(r => r.PropertyName)
                        .Where(n => n != changedProperty)
                        .ToList();
        }

        private class Rule
        {
            private readonly Func<string> errorMessage;
            private readonly Func<bool> isValid;

            public Rule(string propertyName, string[] dependsOn, Func<string> errorMessage, Func<bool> isValid)
            {
                PropertyName = propertyName;
                DependsOn = dependsOn;
                this.errorMessage = errorMessage;
                this.isValid = isValid;
            }

            public string PropertyName { get; }

            public string[] DependsOn { get; }

            public ValidationErrorEntry Error { get; private set; }

            /// <summary>
            /// Checks the rule; true when its message or state changed.
            /// </summary>
            public bool Check()
            {
                var before = Error?.Message;
                Error = isValid() ? null : new ValidationErrorEntry(PropertyName, errorMessage?.Invoke() ?? string.Empty);
                return before != Error?.Message;
            }
        }
    }
}
