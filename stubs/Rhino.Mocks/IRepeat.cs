// Stand-in for Rhino.Mocks (test doubles over Castle DynamicProxy): not the real product.
namespace Rhino.Mocks
{
    /// <summary>How often a stubbed or expected call may be made.</summary>
    public interface IRepeat<T>
    {
        IMethodOptions<T> Once();

        IMethodOptions<T> Never();
    }
}
