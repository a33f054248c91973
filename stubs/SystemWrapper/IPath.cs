// Stand-in for SystemWrapper's SystemInterface.IO (file-system wrapper interfaces): not the real product.
namespace SystemInterface.IO
{
    public interface IPath
    {
        string Combine(string path1, string path2);
    }
}
