// Stand-in for the analytics device interface (FDI): not the real product.
namespace Fdi.Interface.About
{
    public interface IAbout
    {
        string ApplicationName { get; }
    }
}
