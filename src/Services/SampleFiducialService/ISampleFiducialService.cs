/*
 * Declares operations for finding the sample area that contains a stage position and for creating,
 * checking and listing fiducials by integer id within a sample area.
 */
using System.Collections.Generic;
using Fei.Types;
using Maps.Plugins.Interfaces;

namespace Maps.Analytics.Plugin.Services.SampleFiducialService
{
    public interface ISampleFiducialService
    {
        ISampleAreaDefinition GetSampleAreaContainingStageLocationPoint(PointD stageLocation);
        void CreateFiducial(PointD stageLocation, ISampleAreaDefinition sampleArea, int fiducialId);
        bool DoesFiducialExistsInSampleArea(ISampleAreaDefinition sampleArea, int fiducialId);
        /// <summary>
        /// Fiducials are returned as annotation layers rather than as a dedicated fiducial type.
        /// </summary>
        IEnumerable<IAnnotationLayer> GetFiducialsInSampleArea(ISampleAreaDefinition sampleArea);
    }
}
