// Stand-in for the mineral-analysis server contract (NanominService.Interface): not the real product.
using System.ServiceModel;

namespace NanominService.Interface
{
    /// <summary>
    /// What the server tells its clients: its log messages (declared here, not on ILogCallback,
    /// because Mono's WCF does not dispatch inherited callback operations).
    /// </summary>
    public interface INanominServiceCallback : ILogCallback
    {
        [OperationContract(IsOneWay = true)]
        void OnInfo(string message, string originator);
    }
}
