// Stand-in for the mineral-analysis server contract (NanominService.Interface): not the real product.
using System.ServiceModel;

namespace NanominService.Interface
{
    /// <summary>The server's log messages, forwarded to the client.</summary>
    [ServiceContract]
    public interface ILogCallback
    {
    }
}
