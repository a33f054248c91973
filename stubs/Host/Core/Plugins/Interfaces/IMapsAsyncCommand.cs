// Stand-in for the host application's plug-in API: not the real product.
namespace Maps.Plugins.Interfaces
{
    /// <summary>
    /// A command that runs its action on a worker thread and cannot execute while it runs.
    /// </summary>
    public interface IMapsAsyncCommand : IMapsCommand
    {
    }
}
