/*
 * Saves an item of type T to a file and reads it back.
 */
namespace Maps.Analytics.Plugin.Common.DataContractSerializer
{
    public interface IDataContractSerializerWrapper<T>
    {
        void Save(string file, T item);

        T Read(string file);
    }
}
