/*
 * Keeps a WCF connection to a Nanomin service open by trying the configured endpoints in order and
 * retrying every three seconds while disconnected. A successful connect sets IsConnected, which
 * stops the retry timer and raises IsConnectedChanged. A Closed or Faulted event from the current
 * channel clears it, disposes the channel and restarts the timer. StartConnectionAttempts must be
 * called once to begin; after that, timer ticks drive reconnection, and the connected channel is
 * exposed as Nanomin.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Timers;
using Maps.Plugins.Services;
using NanominService.Interface;
using Timer = System.Timers.Timer;

namespace Maps.Analytics.Plugin.Services.NanominWcfService
{
    public class NanominWcfService : INanominWcfService, IDisposable
    {
        private bool isConnected;

        public event EventHandler IsConnectedChanged;

        private string currentConnectedServiceEndpoint;

        private readonly Timer reconnectTimer;
        /// <summary>
        /// Sets both the timer period and the seconds shown in the failure log.
        /// </summary>
        private TimeSpan reconnectInterval = TimeSpan.FromSeconds(3.0);

        private ConfigurationService.IConfigurationService ConfigurationService =>
            AnalyticsServices.Get<ConfigurationService.IConfigurationService>();

        /// <summary>
        /// Read through the configuration on every access, so endpoint changes are seen on the next
        /// attempt.
        /// </summary>
        private List<string> NanominServiceEndpoints => ConfigurationService.Configuration.NanominServiceEndpoints;

        public INanominService Nanomin { get; set; }

        public bool IsConnected
        {
            get => isConnected;
            set
            {
                // Only a real change stops or starts the timer and raises the event, so repeated
                // assignments of the same value are silent.
                if (isConnected != value)
                {
                    isConnected = value;
                    UpdateConnectionTimers();
                    IsConnectedChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public NanominWcfService()
        {
            reconnectTimer = new Timer(reconnectInterval.TotalMilliseconds);
            reconnectTimer.Elapsed += Reconnect;
        }

        public void StartConnectionAttempts()
        {
            // The first attempt runs on a task, so the caller is not held up by connection
            // timeouts.
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                Connect();
                UpdateConnectionTimers();
            });
        }

        private bool Connect(string endpoint)
        {
            NanominServiceClient client = null;
            try
            {
                // No transport security, message and buffer sizes allowed up to int.MaxValue, and
                // timeouts taken from ServerTimeouts.
                var binding = new NetTcpBinding()
                {
                    Security = new NetTcpSecurity() { Mode = SecurityMode.None },
                    SendTimeout = ServerTimeouts.SendTimeout,
                    ReceiveTimeout = ServerTimeouts.ReceiveTimeout,
                    OpenTimeout = ServerTimeouts.OpenTimeout,
                    CloseTimeout = ServerTimeouts.CloseTimeout,
                    MaxReceivedMessageSize = int.MaxValue,
                    MaxBufferSize = int.MaxValue
                };
                // A reliable session is used, and the inactivity timeout bounds how long a silent
                // session stays open.
                binding.ReliableSession.Enabled = true;
                binding.ReliableSession.InactivityTimeout = ServerTimeouts.InactivityTimeout;
                var address = new EndpointAddress(endpoint);
                var callback = new NanominServiceCallback();
                client = new NanominServiceClient(callback, binding, address);
                Nanomin = client.ChannelFactory.CreateChannel();
                ((IClientChannel)Nanomin).Closed -= OnWcfConnectionClosed;
                ((IClientChannel)Nanomin).Faulted -= OnWcfConnectionFaulted;
                ((IClientChannel)Nanomin).Closed += OnWcfConnectionClosed;
                ((IClientChannel)Nanomin).Faulted += OnWcfConnectionFaulted;
                ((IClientChannel)Nanomin).Open();
                // The service is handed this assembly's version; a throw here counts as a failed
                // endpoint.
                Nanomin.Initialize(System.Reflection.Assembly.GetExecutingAssembly().GetName().Version);
                IsConnected = true;
                currentConnectedServiceEndpoint = endpoint;
                Log.Info($"Successfully connected to Nanomin service at {currentConnectedServiceEndpoint}.");
                return true;
            }
            catch (Exception)
            {
                // Any failure only means this endpoint was unreachable; the attempt's client is
                // aborted, and with its channel factory the channel it created, and the caller
                // moves on to the next one.
                client?.Abort();
                return false;
            }
        }

        private void OnWcfConnectionFaulted(object sender, System.EventArgs e)
        {
            // Events from channels other than the current one, or arriving while already
            // disconnected, are ignored. Clearing IsConnected restarts the timer.
            if (IsConnected && ReferenceEquals(sender, Nanomin))
            {
                Log.Trace($"Connection to Nanomin service at {currentConnectedServiceEndpoint} disconnected.");
                IsConnected = false;
                DisposeOfNanominServiceInstance();
            }
        }

        private void OnWcfConnectionClosed(object sender, System.EventArgs e)
        {
            if (IsConnected && ReferenceEquals(sender, Nanomin))
            {
                Log.Trace($"Connection to Nanomin service at {currentConnectedServiceEndpoint} disconnected.");
                IsConnected = false;
                DisposeOfNanominServiceInstance();
            }
        }

        private void Reconnect(object sender, ElapsedEventArgs e)
        {
            // Stopped first so no further tick starts a second connection pass while this one
            // runs; UpdateConnectionTimers starts it again on failure.
            reconnectTimer.Stop();
            Connect();
            UpdateConnectionTimers();
        }

        private void UpdateConnectionTimers()
        {
            if (IsConnected)
            {
                reconnectTimer.Stop();
            }
            else
            {
                reconnectTimer.Start();
            }
        }

        private void DisposeOfNanominServiceInstance()
        {
            // Disposal errors on a dropped channel are swallowed, since the channel is abandoned
            // either way.
            try
            {
                ((IDisposable)Nanomin)?.Dispose();
            }
            catch (Exception)
            {
            }
        }

        private void Connect()
        {
            Log.Trace("Connecting...");
            // Endpoints are tried in configured order and the first that connects wins; an empty
            // list logs the failure at once.
            foreach (var endpoint in NanominServiceEndpoints)
            {
                if (Connect(endpoint))
                {
                    Log.Info($"Connected to {endpoint}");
                    return;
                }
            }
            Log.Trace($"Failed to connect to any of the endpoints [{string.Join(", ", NanominServiceEndpoints)}]. Reconnecting in {reconnectInterval.TotalSeconds} seconds...");

        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Called with false from the finalizer, this releases nothing; only an explicit Dispose
        /// stops the timer and disposes the channel.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                reconnectTimer?.Dispose();
                DisposeOfNanominServiceInstance();
            }
        }

        ~NanominWcfService()
        {
            Dispose(false);
        }
    }
}
