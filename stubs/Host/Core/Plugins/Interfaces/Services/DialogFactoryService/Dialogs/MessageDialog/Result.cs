// Stand-in for the host application's plug-in API: not the real product.
namespace Maps.Plugins.Interfaces.Services.DialogFactoryService.Dialogs.MessageDialog
{
    /// <summary>
    /// The answer to a dialog or prompt.
    /// </summary>
    public enum Result
    {
        None,
        Ok,
        Cancel,
        Yes,
        No
    }
}
