// Stand-in for the host application's plug-in API: not the real product.
namespace Maps.Plugins.ViewModels
{
    using System;
    using System.Threading.Tasks;
    using Maps.Plugins.Interfaces;
    using Maps.Plugins.Services;

    /// <summary>
    /// A command that runs its action on a worker thread; it cannot execute again until the run
    /// ends. A failure is written to the log.
    /// </summary>
    public class MapsAsyncCommand : IMapsAsyncCommand
    {
        private readonly Action<object> execute;
        private readonly Func<bool> canExecute;

        public MapsAsyncCommand(Action execute, Func<bool> canExecute = null, string name = null, bool showWaitCursor = true)
            : this(_ => execute(), canExecute, name, showWaitCursor)
        {
        }

        public MapsAsyncCommand(Action<object> execute, Func<bool> canExecute = null, string name = null, bool showWaitCursor = true)
        {
            this.execute = execute ?? throw new ArgumentNullException(nameof(execute));
            this.canExecute = canExecute;
            Name = name;
            ShowWaitCursor = showWaitCursor;
        }

        public event EventHandler CanExecuteChanged;

        public string Name { get; }

        /// <summary>
        /// Whether the host shows a wait cursor while the command runs.
        /// </summary>
        public bool ShowWaitCursor { get; }

        public bool IsExecuting { get; private set; }

        /// <summary>
        /// The run started last (null before the first).
        /// </summary>
        public Task LastRun { get; private set; }

        public bool CanExecute(object parameter)
        {
            return !IsExecuting && (canExecute == null || canExecute());
        }

        public void Execute(object parameter)
        {
            if (!CanExecute(parameter))
            {
                return;
            }

            IsExecuting = true;
            RaiseCanExecuteChanged();
            LastRun = Task.Run(() =>
            {
                try
                {
                    execute(parameter);
                }
                catch (Exception exception)
                {
                    Log.Error($"Command {Name} failed.", exception);
                }
                finally
                {
                    IsExecuting = false;
                    RaiseCanExecuteChanged();
                }
            });
        }

        public void RaiseCanExecuteChanged()
        {
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
