// Stand-in for the host application's services (in memory, for an example host and tests): not the real product.
namespace Maps.Plugins.Services.Host
{
    using System;
    using Fei.Applications.Perseus.Base.Types;
    using Maps.Plugins.Interfaces;

    public class SampleAreaDefinition : ISampleAreaDefinition
    {
        public SampleAreaDefinition(string name, Position center, Length width, Length height, bool isCircular = false, bool isReferencePoint = false)
        {
            Name = name;
            Center = center;
            Width = width;
            Height = height;
            IsCircular = isCircular;
            IsReferencePoint = isReferencePoint;
        }

        public Guid Guid { get; } = Guid.NewGuid();

        public string Name { get; }

        public Position Center { get; }

        public Length Width { get; }

        public Length Height { get; }

        public bool IsCircular { get; }

        public bool IsReferencePoint { get; }
    }
}
