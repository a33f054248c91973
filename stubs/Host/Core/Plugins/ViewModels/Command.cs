// Stand-in for the host application's plug-in API: not the real product.
namespace Maps.Plugins.ViewModels
{
    using System;
    using System.Threading.Tasks;
    using Maps.Common.Services;
    using Maps.Plugins.Interfaces;
    using Maps.Plugins.Interfaces.Services;
    using Maps.Plugins.Services;

    /// <summary>
    /// A named command. Asynchronous commands run on a worker thread; a command executed on the
    /// UI thread is run through the host's dispatcher service.
    /// </summary>
    public class Command : IMapsCommand
    {
        private readonly Action<object> executeAction;
        private readonly Func<object, bool> canExecuteFunc;

        private Command(string name, Action<object> execute, Func<object, bool> canExecute)
        {
            Name = name;
            executeAction = execute;
            canExecuteFunc = canExecute;
        }

        public event EventHandler CanExecuteChanged;

        public string Name { get; set; }

        public bool IsAsynchronous { get; set; }

        public bool IsExecutedOnUiThread { get; set; } = true;

        public static Command CreateCommand(string name, Action<object> execute, Func<object, bool> canExecute = null)
        {
            return new Command(name, execute, canExecute);
        }

        public bool CanExecute(object parameter)
        {
            return canExecuteFunc != null ? canExecuteFunc(parameter) : canExecute();
        }

        public void Execute(object parameter)
        {
            if (!CanExecute(parameter))
            {
                return;
            }

            if (IsAsynchronous)
            {
                Task.Run(() => Run(parameter));
            }
            else
            {
                Run(parameter);
            }
        }

        public void RaiseCanExecuteChanged()
        {
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void execute(object parameter)
        {
            executeAction?.Invoke(parameter);
        }

        protected virtual bool canExecute()
        {
            return true;
        }

        private void Run(object parameter)
        {
            try
            {
                var dispatcher = IsExecutedOnUiThread ? MapsServices.GetService<IDispatcherService>() : null;
                if (dispatcher != null)
                {
                    dispatcher.Invoke(() => execute(parameter));
                }
                else
                {
                    execute(parameter);
                }
            }
            catch (Exception exception) when (IsAsynchronous)
            {
                Log.Error($"Command {Name} failed.", exception);
            }
        }
    }
}
