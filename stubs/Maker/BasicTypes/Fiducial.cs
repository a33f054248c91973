// Stand-in for the maker's NanoMineral basic types (fiducial row): not the real product.
using System;
using System.Runtime.Serialization;

namespace Fei.Applications.NanoMineral.BasicTypes.Models
{
    /// <summary>A named fiducial of a tile set at a stage position (meters, radians; NaN when unknown).</summary>
    [DataContract]
    public class Fiducial
    {
        [DataMember] public Guid TileSetId { get; private set; }
        [DataMember] public string Name { get; private set; }
        [DataMember] public double X { get; private set; }
        [DataMember] public double Y { get; private set; }
        [DataMember] public double Z { get; private set; }
        [DataMember] public double R { get; private set; }
        [DataMember] public double T { get; private set; }

        public static Fiducial Create(Guid tileSetId, string name, double x, double y, double z, double r, double t)
        {
            return new Fiducial { TileSetId = tileSetId, Name = name, X = x, Y = y, Z = z, R = r, T = t };
        }
    }
}
