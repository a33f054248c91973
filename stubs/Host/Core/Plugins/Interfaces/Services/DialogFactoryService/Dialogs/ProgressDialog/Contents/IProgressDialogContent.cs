// Stand-in for the host application's plug-in API: not the real product.
namespace Maps.Plugins.Interfaces.Services.DialogFactoryService.Dialogs.ProgressDialog.Contents
{
    /// <summary>
    /// What a progress dialog shows: a description and a progress in percent.
    /// </summary>
    public interface IProgressDialogContent
    {
        string Description { get; set; }

        double Progress { get; set; }

        void UpdateProgress(double progress);
    }
}
