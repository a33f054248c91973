// Stand-in for Rhino.Mocks (test doubles over Castle DynamicProxy): not the real product.
namespace Rhino.Mocks
{
    /// <summary>Argument constraints for a recorded call: Arg&lt;T&gt;.Is.Anything, Arg&lt;T&gt;.Is.Equal(x).</summary>
    public static class Arg<T>
    {
        public static IsArg<T> Is => new IsArg<T>();
    }
}
