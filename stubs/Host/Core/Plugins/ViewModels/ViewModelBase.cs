// Stand-in for the host application's plug-in API: not the real product.
namespace Maps.Plugins.ViewModels
{
    using System;
    using System.ComponentModel;
    using System.Globalization;
    using System.Runtime.CompilerServices;
    using Fei.Types;

    /// <summary>
    /// WPF-free base of the plug-in's view models: property change notification and disposal.
    /// </summary>
    public abstract class ViewModelBase : INotifyPropertyChanged, IDisposable
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// True once Dispose has run.
        /// </summary>
        public bool IsDisposed { get; private set; }

        public void Dispose()
        {
            if (IsDisposed)
            {
                return;
            }

            OnDispose(true);
            IsDisposed = true;
            GC.SuppressFinalize(this);
        }

        protected virtual void OnDispose(bool disposing)
        {
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Parses the stage coordinates (metres) the host's context menu passes as command
        /// parameter: "x;y", invariant culture.
        /// </summary>
        protected PointD ParseCommandParameter(string parameter)
        {
            if (string.IsNullOrWhiteSpace(parameter))
            {
                throw new ArgumentException("No stage coordinates given.", nameof(parameter));
            }

            var parts = parameter.Split(';');
            if (parts.Length != 2)
            {
                throw new FormatException($"Stage coordinates '{parameter}' are not of the form 'x;y'.");
            }

            return new PointD(
                double.Parse(parts[0].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture),
                double.Parse(parts[1].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture));
        }
    }
}
