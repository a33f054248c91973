// Stand-in for the maker's NanoMineral basic types (mineralogy data file writer): not the real product.
namespace Fei.Applications.NanoMineral.BasicTypes.MapsAcquisitionData
{
    public interface IMapsMineralogyDataFileHandler
    {
        void Write(string fileName, MapsMineralogyData data);
    }
}
