// Stand-in for the host application's plug-in API: not the real product.
namespace Maps.Plugins.Interfaces
{
    using System.Windows.Input;

    /// <summary>
    /// A command whose can-execute state is re-queried on request.
    /// </summary>
    public interface IMapsCommand : ICommand
    {
        string Name { get; }

        void RaiseCanExecuteChanged();
    }
}
