// Stand-in for the host application's plug-in API: not the real product.
namespace Maps.Plugins.Interfaces.Services.DialogFactoryService
{
    using Maps.Plugins.Interfaces.Services.DialogFactoryService.Dialogs;
    using Maps.Plugins.Interfaces.Services.DialogFactoryService.Dialogs.MessageDialog;
    using Maps.Plugins.Interfaces.Services.DialogFactoryService.Dialogs.ProgressDialog;

    /// <summary>
    /// Creates dialogs.
    /// </summary>
    public interface IDialogFactoryService
    {
        IProgressDialog CreateProgressDialog(string title, string description);

        /// <param name="contentAlignment">Horizontal alignment of the buttons (a WPF HorizontalAlignment; object keeps this API WPF-free).</param>
        ICustomContentDialog CreateCustomContentDialog(string title, object contentViewModel, ButtonPreset buttonPreset, object contentAlignment, bool isModal);
    }
}
