// Stand-in for the host application's plug-in API: not the real product.
namespace Maps.Plugins.Interfaces.Services.DialogFactoryService.Dialogs.MessageDialog.Contents
{
    /// <summary>
    /// The content of a plain message dialog.
    /// </summary>
    public interface ISimpleMessageContentViewModel
    {
    }
}
