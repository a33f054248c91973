// Stand-in for the mineral-analysis server contract (NanominService.Interface): not the real product.
using System;
using System.ServiceModel;

namespace NanominService.Interface
{
    /// <summary>The server's log messages, forwarded to the client.</summary>
    [ServiceContract]
    public interface ILogCallback
    {
        [OperationContract(IsOneWay = true)]
        void OnInfo(string message, string originator);

        [OperationContract(IsOneWay = true)]
        void OnWarn(string message, Exception exception, string originator);

        [OperationContract(IsOneWay = true)]
        void OnError(string message, Exception exception, string originator);
    }
}
