// Stand-in for the maker's NanoMineral basic types (external id of a tile set): not the real product.
using System;
using System.Runtime.Serialization;

namespace Fei.Applications.NanoMineral.BasicTypes.Models
{
    /// <summary>Maps an outside id (the host's tile layer id) to a tile set row.</summary>
    [DataContract]
    public class TileSetIdLookup
    {
        public TileSetIdLookup(Guid externalId, Guid tileSetId)
        {
            ExternalId = externalId;
            TileSet_Id = tileSetId;
        }

        [DataMember] public Guid ExternalId { get; set; }
        [DataMember] public Guid TileSet_Id { get; set; }
    }
}
