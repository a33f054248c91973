// Stand-in for the host application's plug-in API: not the real product.
namespace Maps.Plugins.Interfaces.Services.DialogService
{
    /// <summary>
    /// Dialogs of the host's own workflows.
    /// </summary>
    public interface ICoreDialogService
    {
        /// <summary>
        /// Lets the user choose the project's holder.
        /// </summary>
        void PromptToChangeProjectHolder();
    }
}
