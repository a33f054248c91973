// Stand-in for the host application's plug-in API: not the real product.
namespace Maps.Plugins.ViewModels
{
    using System;
    using Maps.Plugins.Interfaces;

    /// <summary>
    /// A command over delegates, run on the calling thread.
    /// </summary>
    public class MapsCommand : IMapsCommand
    {
        private readonly Action<object> execute;
        private readonly Func<object, bool> canExecute;

        public MapsCommand(Action<object> execute)
            : this(execute, (Func<object, bool>)null, null)
        {
        }

        public MapsCommand(Action<object> execute, string name)
            : this(execute, (Func<object, bool>)null, name)
        {
        }

        public MapsCommand(Action<object> execute, Func<bool> canExecute, string name = null)
            : this(execute, canExecute == null ? (Func<object, bool>)null : _ => canExecute(), name)
        {
        }

        public MapsCommand(Action<object> execute, Func<object, bool> canExecute, string name = null)
        {
            this.execute = execute ?? throw new ArgumentNullException(nameof(execute));
            this.canExecute = canExecute;
            Name = name;
        }

        public event EventHandler CanExecuteChanged;

        public string Name { get; }

        public bool CanExecute(object parameter)
        {
            return canExecute == null || canExecute(parameter);
        }

        public void Execute(object parameter)
        {
            if (CanExecute(parameter))
            {
                execute(parameter);
            }
        }

        public void RaiseCanExecuteChanged()
        {
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
