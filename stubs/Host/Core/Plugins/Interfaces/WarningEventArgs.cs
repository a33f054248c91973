// Stand-in for the host application's plug-in API: not the real product.
namespace Maps.Plugins.Interfaces
{
    using System;

    public class WarningEventArgs : EventArgs
    {
        public WarningEventArgs(string warning, bool askToContinue)
        {
            Warning = warning;
            AskToContinue = askToContinue;
        }

        public string Warning { get; }

        /// <summary>
        /// True when the user is asked whether the job goes on.
        /// </summary>
        public bool AskToContinue { get; }
    }
}
