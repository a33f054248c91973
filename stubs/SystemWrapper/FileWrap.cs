// Stand-in for SystemWrapper's SystemWrapper.IO (wrappers over System.IO): not the real product.
using System.IO;
using SystemInterface.IO;

namespace SystemWrapper.IO
{
    public class FileWrap : IFile
    {
        public bool Exists(string path) => File.Exists(path);

        public void Delete(string path) => File.Delete(path);
    }
}
