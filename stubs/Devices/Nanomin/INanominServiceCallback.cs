// Stand-in for the mineral-analysis server contract (NanominService.Interface): not the real product.
using System;
using System.ServiceModel;

namespace NanominService.Interface
{
    /// <summary>
    /// What the server tells its clients: its log messages (the ILogCallback operations, declared
    /// here again because Mono's WCF does not dispatch inherited callback operations) and changes.
    /// </summary>
    public interface INanominServiceCallback : ILogCallback
    {
        [OperationContract(IsOneWay = true)]
        new void OnInfo(string message, string originator);

        [OperationContract(IsOneWay = true)]
        new void OnWarn(string message, Exception exception, string originator);

        [OperationContract(IsOneWay = true)]
        new void OnError(string message, Exception exception, string originator);

        [OperationContract(IsOneWay = true)]
        void OnMreDatabaseChange();
    }
}
