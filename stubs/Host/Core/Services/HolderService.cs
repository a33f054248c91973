// Stand-in for the host application's services (in memory, for an example host and tests): not the real product.
namespace Maps.Plugins.Services.Host
{
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Media;
    using Fei.Applications.Perseus.Base.Types;
    using Maps.Plugins.Interfaces;
    using Maps.Plugins.Interfaces.Services;

    /// <summary>
    /// The project's holder (set by the host) and the tile set templates.
    /// </summary>
    public class HolderService : IHolderService, ITileSetTemplatesService
    {
        public IHolder CurrentHolder { get; set; }

        public Matrix HolderToStageTransformation { get; set; } = Matrix.Identity;

        public IList<ITileSetTemplate> TemplateList { get; } = new List<ITileSetTemplate>();

        public IEnumerable<ITileSetTemplate> Templates => TemplateList;

        /// <summary>
        /// The area's centre taken to the stage and turned by the stage rotation; its size and
        /// the rotation as they are.
        /// </summary>
        public FovRectangle CalculateSampleAreaStageRegion(ISampleAreaDefinition sampleArea, Angle stageRotation)
        {
            var center = HolderToStageTransformation.Transform(new Point(sampleArea.Center.X?.Meters ?? 0, sampleArea.Center.Y?.Meters ?? 0));
            var rotation = Matrix.Identity;
            rotation.Rotate(stageRotation.Degrees);
            center = rotation.Transform(center);
            return new FovRectangle(Length.FromMeters(center.X), Length.FromMeters(center.Y), sampleArea.Width, sampleArea.Height, stageRotation);
        }
    }
}
