// Stand-in for the mineral-analysis server contract (NanominService.Interface): not the real product.
using System;
using System.IO;
using System.ServiceModel;

namespace NanominService.Interface
{
    /// <summary>The mineral-analysis server, a duplex WCF service (net.tcp).</summary>
    [ServiceContract(CallbackContract = typeof(INanominServiceCallback))]
    public interface INanominService
    {
        /// <summary>Registers the calling client (its callback) and its version.</summary>
        [OperationContract]
        void Initialize(Version clientVersion);

        [OperationContract]
        bool GetIsNanominInstalled();

        /// <summary>Starts a classification run with the given command-line parameters.</summary>
        [OperationContract]
        void StartNanominProcess(string parameters);

        /// <summary>The mineral reference (MRE) database file.</summary>
        [OperationContract]
        Stream GetMreDb();

        [OperationContract]
        string GetMreDbHash();
    }
}
