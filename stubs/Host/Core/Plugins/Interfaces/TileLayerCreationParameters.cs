// Stand-in for the host application's plug-in API: not the real product.
namespace Maps.Plugins.Interfaces
{
    using Fei.Applications.Perseus.Base.Types;

    /// <summary>
    /// What a new tile layer is made from.
    /// </summary>
    public class TileLayerCreationParameters
    {
        /// <param name="position">Stage position of the area (its centre unless positionIsCorner).</param>
        /// <param name="positionIsCorner">True when position is the area's top-left corner.</param>
        public TileLayerCreationParameters(Position position, bool positionIsCorner)
        {
            Position = position;
            PositionIsCorner = positionIsCorner;
        }

        public Position Position { get; }

        public bool PositionIsCorner { get; }

        public string Name { get; set; }

        public Angle AreaRotation { get; set; }

        public MaskShape Shape { get; set; }

        public Length Width { get; set; }

        public Length Height { get; set; }

        /// <summary>
        /// True to add tiles until the whole area is covered.
        /// </summary>
        public bool CoverBounds { get; set; }

        public ILayerGroup TargetGroup { get; set; }

        public ITileSetTemplate TileSetTemplate { get; set; }
    }
}
