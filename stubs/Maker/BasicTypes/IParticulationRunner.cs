// Stand-in for the maker's NanoMineral classification (particulation run): not the real product.
using System;

namespace Fei.Applications.NanoMineral.BasicTypes.Classification
{
    /// <summary>Runs particulation of a tile set's data folder with a despeckle threshold (0-255).</summary>
    public interface IParticulationRunner
    {
        void Run(string projectFolder, Guid tileSetId, double despeckleThreshold);
    }
}
