// Stand-in for Rhino.Mocks (test doubles over Castle DynamicProxy): not the real product.
using System;

namespace Rhino.Mocks
{
    /// <summary>
    /// Rhino Mocks also offers Throw, Do and Repeat.Twice, Times, Any and AtLeastOnce; this stub
    /// has none of them.
    /// </summary>
    internal sealed class MethodOptions<T> : IMethodOptions<T>, IRepeat<T>
    {
        private readonly Expectation expectation;

        internal MethodOptions(Expectation expectation)
        {
            this.expectation = expectation;
        }

        public IRepeat<T> Repeat => this;

        public IMethodOptions<T> Return(T value)
        {
            expectation.HasReturn = true;
            expectation.ReturnValue = value;
            return this;
        }

        public IMethodOptions<T> WhenCalled(Action<MethodInvocation> action)
        {
            expectation.WhenCalled = action;
            return this;
        }

        public IMethodOptions<T> IgnoreArguments()
        {
            expectation.IgnoreArguments = true;
            return this;
        }

        public IMethodOptions<T> Once()
        {
            expectation.Min = 1;
            expectation.Max = 1;
            return this;
        }

        public IMethodOptions<T> Never()
        {
            expectation.Min = 0;
            expectation.Max = 0;
            return this;
        }
    }
}
