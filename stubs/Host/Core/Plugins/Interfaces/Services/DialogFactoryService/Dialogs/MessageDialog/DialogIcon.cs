// Stand-in for the host application's plug-in API: not the real product.
namespace Maps.Plugins.Interfaces.Services.DialogFactoryService.Dialogs.MessageDialog
{
    public enum DialogIcon
    {
        None,
        Information,
        Question,
        Warning,
        Error
    }
}
