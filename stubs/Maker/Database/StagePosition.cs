// Stand-in for the maker's NanoMineral database (corner stage position row): not the real product.
using System;
using System.Runtime.Serialization;
using Fei.Applications.NanoMineral.BasicTypes.Models.StagePosition;

namespace Fei.Applications.NanoMineral.Database
{
    /// <summary>A corner of a tile set at a stage position (meters, radians; NaN when unknown).</summary>
    [DataContract]
    public class StagePosition
    {
        [DataMember] public Guid TileSetId { get; private set; }
        [DataMember] public CornerPosition Corner { get; private set; }
        [DataMember] public double X { get; private set; }
        [DataMember] public double Y { get; private set; }
        [DataMember] public double Z { get; private set; }
        [DataMember] public double R { get; private set; }
        [DataMember] public double T { get; private set; }

        public static StagePosition Create(Guid tileSetId, CornerPosition corner, double x, double y, double z, double r, double t)
        {
            return new StagePosition { TileSetId = tileSetId, Corner = corner, X = x, Y = y, Z = z, R = r, T = t };
        }
    }
}
