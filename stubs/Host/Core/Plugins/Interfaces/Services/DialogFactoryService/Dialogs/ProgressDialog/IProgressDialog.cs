// Stand-in for the host application's plug-in API: not the real product.
namespace Maps.Plugins.Interfaces.Services.DialogFactoryService.Dialogs.ProgressDialog
{
    using System;
    using System.Threading;
    using Maps.Plugins.Interfaces.Services.DialogFactoryService.Dialogs.ProgressDialog.Contents;

    /// <summary>
    /// A waiting or progress dialog; it closes when disposed. Its cancel button cancels
    /// CancellationToken.
    /// </summary>
    public interface IProgressDialog : IDisposable
    {
        bool IsCancelVisible { get; set; }

        CancellationToken CancellationToken { get; }

        IProgressDialogContent Content { get; }

        void ShowDialog();
    }
}
