// Stand-in for SystemWrapper's SystemWrapper.IO (wrappers over System.IO): not the real product.
using System.IO;
using SystemInterface.IO;

namespace SystemWrapper.IO
{
    public class DirectoryWrap : IDirectory
    {
        public bool Exists(string path) => Directory.Exists(path);

        public void CreateDirectory(string path) => Directory.CreateDirectory(path);

        public void Delete(string path, bool recursive) => Directory.Delete(path, recursive);

        public string[] GetDirectories(string path) => Directory.GetDirectories(path);
    }
}
