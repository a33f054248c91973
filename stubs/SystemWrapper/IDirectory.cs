// Stand-in for SystemWrapper's SystemInterface.IO (file-system wrapper interfaces): not the real product.
namespace SystemInterface.IO
{
    public interface IDirectory
    {
        bool Exists(string path);

        void CreateDirectory(string path);

        void Delete(string path, bool recursive);

        string[] GetDirectories(string path);
    }
}
