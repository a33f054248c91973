// Stand-in for the host application's plug-in API: not the real product.
namespace Maps.Plugins.Interfaces.Services.DialogFactoryService.Dialogs.MessageDialog
{
    /// <summary>
    /// The buttons a message dialog shows; the first is the default answer.
    /// </summary>
    public enum ButtonPreset
    {
        Ok,
        OkCancel,
        YesNo,
        DoOrCancel
    }
}
