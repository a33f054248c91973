// Stand-in for the maker's NanoMineral basic types (mineralogy data file writer): not the real product.
using System.IO;
using System.Runtime.Serialization;

namespace Fei.Applications.NanoMineral.BasicTypes.MapsAcquisitionData
{
    /// <summary>Writes a <see cref="MapsMineralogyData"/> as XML.</summary>
    public class MapsMineralogyDataFileHandler : IMapsMineralogyDataFileHandler
    {
        public void Write(string fileName, MapsMineralogyData data)
        {
            using (var stream = File.Create(fileName))
            {
                new DataContractSerializer(typeof(MapsMineralogyData)).WriteObject(stream, data);
            }
        }
    }
}
