// Stand-in for the host application's plug-in API: not the real product.
namespace Maps.Plugins.Interfaces.Services
{
    using System.Windows.Media;
    using Fei.Applications.Perseus.Base.Types;

    /// <summary>
    /// The project's sample holder and where it sits on the stage.
    /// </summary>
    public interface IHolderService
    {
        /// <summary>
        /// The holder of the project, or null.
        /// </summary>
        IHolder CurrentHolder { get; }

        /// <summary>
        /// Transform from holder to stage coordinates (metres).
        /// </summary>
        Matrix HolderToStageTransformation { get; }

        /// <summary>
        /// The stage region of a sample area at the given stage rotation.
        /// </summary>
        FovRectangle CalculateSampleAreaStageRegion(ISampleAreaDefinition sampleArea, Angle stageRotation);
    }
}
