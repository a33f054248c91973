/*
 * Saves objects of type T to files as DataContract XML and reads them back. The factory gives a
 * new wrapper on each call, and each wrapper holds one serializer built for T that both Save and
 * Read use.
 */
using System.IO;

namespace Maps.Analytics.Plugin.Common.DataContractSerializer
{
    public class DataContractSerializerWrapperFactory : IDataContractSerializerWrapperFactory
    {
        public IDataContractSerializerWrapper<T> Create<T>()
        {
            return new DataContractSerializerWrapper<T>();
        }
    }

    public class DataContractSerializerWrapper<T> : IDataContractSerializerWrapper<T>
    {
        public DataContractSerializerWrapper()
        {
            serializer = new System.Runtime.Serialization.DataContractSerializer(typeof(T));
        }

        /// <summary>
        /// Creates the target's folder when it is missing, then overwrites any existing file, since
        /// FileMode.Create truncates it.
        /// </summary>
        public void Save(string file, T item)
        {
            var dir = System.IO.Path.GetDirectoryName(file);
            if (!System.IO.Directory.Exists(dir))
            {
                System.IO.Directory.CreateDirectory(dir);
            }

            using (FileStream fs = new FileStream(file, FileMode.Create))
            {
                serializer.WriteObject(fs, item);
            }
        }

        public T Read(string file)
        {
            // FileMode.Open needs the file to exist, or it throws FileNotFoundException.
            using (FileStream fs = new FileStream(file, FileMode.Open))
            {
                return (T)serializer.ReadObject(fs);
            }
        }

        private readonly System.Runtime.Serialization.DataContractSerializer serializer;
    }
}
