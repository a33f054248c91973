// Stand-in for the maker's NanoMineral database (connection mode): not the real product.
namespace Fei.Applications.NanoMineral.Database
{
    public enum DbConnectMode
    {
        ReadOnly,
        ReadWrite
    }
}
