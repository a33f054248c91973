// Stand-in for the host application's plug-in API: not the real product.
namespace Maps.Plugins.Interfaces.Services.DialogFactoryService.Dialogs
{
    using System.Collections.Generic;
    using Maps.Plugins.Interfaces.Services.DialogFactoryService.Dialogs.MessageDialog;

    /// <summary>
    /// A dialog view model the dialog service shows; it ends with a Result and Close.
    /// </summary>
    public interface IDialogViewModel
    {
        string Title { get; }

        bool IsModal { get; }

        /// <summary>
        /// The results the dialog's buttons give, in button order.
        /// </summary>
        IList<Result> ButtonResults { get; }

        Result Result { get; set; }

        void Close();
    }
}
