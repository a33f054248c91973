// Stand-in for SystemWrapper's SystemInterface.IO (file-system wrapper interfaces): not the real product.
namespace SystemInterface.IO
{
    public interface IFile
    {
        bool Exists(string path);

        void Delete(string path);
    }
}
