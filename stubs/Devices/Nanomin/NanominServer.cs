// Stand-in for the mineral-analysis server: not the real product.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.ServiceModel;
using NanominService.Interface;

namespace Maps.Stubs.Devices
{
    /// <summary>
    /// The mineral-analysis server without the analysis: it serves the MRE database file it is given,
    /// records the runs it is asked to start and tells its clients through their callbacks. Host it
    /// with <c>new ServiceHost(server)</c> on a net.tcp endpoint.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class NanominServer : INanominService
    {
        private readonly string mreDbPath;
        private readonly bool isNanominInstalled;
        private readonly List<INanominServiceCallback> clients = new List<INanominServiceCallback>();
        private readonly List<string> startedRuns = new List<string>();

        public NanominServer(string mreDbPath, bool isNanominInstalled = true)
        {
            this.mreDbPath = mreDbPath;
            this.isNanominInstalled = isNanominInstalled;
        }

        public Version ClientVersion { get; private set; }

        /// <summary>The parameters of every run asked for, in order.</summary>
        public IReadOnlyList<string> StartedRuns => startedRuns;

        public void Initialize(Version clientVersion)
        {
            ClientVersion = clientVersion;
            var client = OperationContext.Current?.GetCallbackChannel<INanominServiceCallback>();
            if (client != null)
            {
                lock (clients)
                {
                    clients.Add(client);
                }

                client.OnInfo($"Client {clientVersion} registered.", nameof(NanominServer));
            }
        }

        public bool GetIsNanominInstalled() => isNanominInstalled;

        public void StartNanominProcess(string parameters)
        {
            lock (startedRuns)
            {
                startedRuns.Add(parameters);
            }

            Tell(c => c.OnInfo("Classification run started: " + parameters, nameof(NanominServer)));
        }

        public Stream GetMreDb() => new MemoryStream(File.ReadAllBytes(mreDbPath));

        /// <summary>SHA-256 of the database file, as hex.</summary>
        public string GetMreDbHash()
        {
            using (var sha = SHA256.Create())
            {
                return BitConverter.ToString(sha.ComputeHash(File.ReadAllBytes(mreDbPath))).Replace("-", string.Empty);
            }
        }

        private void Tell(Action<INanominServiceCallback> message)
        {
            lock (clients)
            {
                foreach (var client in clients.ToArray())
                {
                    try
                    {
                        message(client);
                    }
                    catch (CommunicationException)
                    {
                        clients.Remove(client);
                    }
                }
            }
        }
    }
}
