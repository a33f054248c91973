// Stand-in for Rhino.Mocks (test doubles over Castle DynamicProxy): not the real product.
using System;

namespace Rhino.Mocks.Constraints
{
    /// <summary>A test on one argument of a recorded call.</summary>
    public sealed class ArgConstraint
    {
        private readonly Func<object, bool> test;

        internal ArgConstraint(Func<object, bool> test)
        {
            this.test = test;
        }

        public bool Eval(object actual)
        {
            return test(actual);
        }
    }
}
