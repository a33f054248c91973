using System;
using NanominService.Interface;

namespace Maps.Analytics.Plugin.Services.NanominWcfService
{
    /// <summary>
    /// Maintains the connection with the NanoMin wcf service and provides access
    /// to NanoMin functionality.
    /// </summary>
    public interface INanominWcfService : IDisposable
    {
        /// <summary>
        /// Triggered when the connection to the Nanomin App is created or disconnected.
        /// The interface should be disposed upon an disconnection and a new interface pulled once a connection into
        /// Nanomin is restablished.
        /// </summary>
        event EventHandler IsConnectedChanged;

        /// <summary>
        /// Indicates the Wcf is connected to the nanomin application.
        /// </summary>
        bool IsConnected { get; }
        /// <summary>
        /// Get Nanomin again after each reconnect, because the old handle is not valid.
        /// </summary>
        INanominService Nanomin { get; }
    }
}
