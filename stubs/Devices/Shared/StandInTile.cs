// Stand-in shared by the device stand-ins (FDI devices, Velox): not the real product.
using System.Collections.Generic;
using Fdi.Interface.Dataset;

namespace Maps.Stubs.Devices
{
    /// <summary>The tile an acquisition is for.</summary>
    public class StandInTile : IAcquisitionParameters
    {
        public StandInTile(int x, int y, int z, List<string> inputImageFiles = null)
        {
            X = x;
            Y = y;
            Z = z;
            InputImageFiles = inputImageFiles ?? new List<string>();
        }

        public int X { get; }

        public int Y { get; }

        public int Z { get; }

        public List<string> InputImageFiles { get; }
    }
}
