// Stand-in for SystemWrapper's SystemWrapper.IO (wrappers over System.IO): not the real product.
using System.IO;
using SystemInterface.IO;

namespace SystemWrapper.IO
{
    public class PathWrap : IPath
    {
        public string Combine(string path1, string path2) => Path.Combine(path1, path2);
    }
}
