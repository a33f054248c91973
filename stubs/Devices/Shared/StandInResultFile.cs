// Stand-in shared by the device stand-ins (FDI devices, Velox): not the real product.
using FdiResults = Fdi.Interface.Dataset.Results;
using VeloxResults = Maps.Analytics.Velox.Interface.Dataset.Results;

namespace Maps.Stubs.Devices
{
    public class StandInResultFile : FdiResults.IResultFile, VeloxResults.IResultFile
    {
        public StandInResultFile(string name, string file)
        {
            Name = name;
            File = file;
        }

        public string Name { get; }

        public string File { get; }
    }
}
