// Stand-in for the host application's plug-in API: not the real product.
namespace Maps.Plugins.Interfaces
{
    using System;
    using Fei.Applications.Perseus.Base.Types;

    /// <summary>
    /// A sample area (hole) of a holder, in holder coordinates.
    /// </summary>
    public interface ISampleAreaDefinition
    {
        Guid Guid { get; }

        string Name { get; }

        Position Center { get; }

        /// <summary>
        /// Width (the diameter when circular).
        /// </summary>
        Length Width { get; }

        Length Height { get; }

        bool IsCircular { get; }

        /// <summary>
        /// True for the holder's reference marks, which hold no sample.
        /// </summary>
        bool IsReferencePoint { get; }
    }
}
