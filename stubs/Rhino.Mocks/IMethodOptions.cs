// Stand-in for Rhino.Mocks (test doubles over Castle DynamicProxy): not the real product.
using System;

namespace Rhino.Mocks
{
    /// <summary>Options of one stubbed or expected call.</summary>
    public interface IMethodOptions<T>
    {
        IRepeat<T> Repeat { get; }

        IMethodOptions<T> Return(T value);

        IMethodOptions<T> WhenCalled(Action<MethodInvocation> action);

        IMethodOptions<T> IgnoreArguments();
    }
}
