// Stand-in for the maker's NanoMineral basic types (mineralogy data file contents): not the real product.
using System;
using System.Runtime.Serialization;

namespace Fei.Applications.NanoMineral.BasicTypes.MapsAcquisitionData
{
    /// <summary>What an exported mineralogy data file says: the tile set and its data folder.</summary>
    [DataContract]
    public class MapsMineralogyData
    {
        public const string FileExtension = ".mmd";

        [DataMember] public string AcquisitionDataFolder { get; set; }
        [DataMember] public Guid TileSetId { get; set; }
        [DataMember] public string TileSetName { get; set; }
    }
}
