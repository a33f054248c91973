/*
 * A disposable export run started by Start, which reports progress and description text through
 * events.
 */
using System;

namespace Maps.Analytics.Plugin.Jobs
{
    public interface IMineralogyExportProcess : IDisposable
    {
        event EventHandler<double> ProgressChanged;

        event EventHandler<string> DescriptionChanged;

        void Start();
    }
}
