/*
 * Creates a serializer wrapper for any type chosen at the call site.
 */
namespace Maps.Analytics.Plugin.Common.DataContractSerializer
{
    public interface IDataContractSerializerWrapperFactory
    {
        IDataContractSerializerWrapper<T> Create<T>();
    }
}
