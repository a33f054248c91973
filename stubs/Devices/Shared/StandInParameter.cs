// Stand-in shared by the device stand-ins (FDI devices, Velox): not the real product.
using System;
using Fdi.Interface.Dataset.Parameters;

namespace Maps.Stubs.Devices
{
    /// <summary>A dataset parameter holding a value; validate gives null for a valid value, else the hint.</summary>
    public class StandInParameter<T> : IDataSetParameter
    {
        private readonly Func<T, string> validate;
        private T value;
        private bool isAvailable = true;

        public StandInParameter(T value, Func<T, string> validate = null)
        {
            this.value = value;
            this.validate = validate ?? (v => null);
        }

        public event EventHandler IsAvailableChanged;

        public event EventHandler IsValidChanged;

        public event EventHandler IsValidHintChanged;

        /// <summary>Raised after Value changed.</summary>
        public event EventHandler ValueChanged;

        public bool IsAvailable
        {
            get => isAvailable;
            set
            {
                if (isAvailable != value)
                {
                    isAvailable = value;
                    IsAvailableChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public bool IsValid => validate(value) == null;

        public string IsValidHint => validate(value) ?? string.Empty;

        public T Value
        {
            get => value;
            set
            {
                var wasValid = IsValid;
                this.value = value;
                ValueChanged?.Invoke(this, EventArgs.Empty);
                if (wasValid != IsValid)
                {
                    IsValidChanged?.Invoke(this, EventArgs.Empty);
                    IsValidHintChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }
    }
}
