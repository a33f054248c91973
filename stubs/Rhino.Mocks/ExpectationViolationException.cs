// Stand-in for Rhino.Mocks (test doubles over Castle DynamicProxy): not the real product.
using System;

namespace Rhino.Mocks
{
    /// <summary>Thrown when a call breaks an expectation or an assertion on the calls made fails.</summary>
    public class ExpectationViolationException : Exception
    {
        public ExpectationViolationException(string message)
            : base(message)
        {
        }
    }
}
