/*
 * Declares a connection-status contract that exposes a three-valued ConnectedStatus and a hint
 * string, each paired with its own change event.
 */
using System;
namespace Maps.Analytics.Plugin.Services.FdiStatusService
{
    public enum ConnectedStatus
    {
        Connected,
        Error,
        NotActive
    }
    public interface IFdiStatusService
    {
        ConnectedStatus ConnectedStatus { get; }
        event EventHandler ConnectedStatusChanged;
        string ConnectedStatusHint { get; }
        event EventHandler ConnectedStatusHintChanged;
    }

}
