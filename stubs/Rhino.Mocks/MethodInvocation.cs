// Stand-in for Rhino.Mocks (test doubles over Castle DynamicProxy): not the real product.
using System.Reflection;

namespace Rhino.Mocks
{
    /// <summary>The call seen by a WhenCalled action; setting ReturnValue replaces the value returned.</summary>
    public sealed class MethodInvocation
    {
        internal MethodInvocation(MethodInfo method, object[] arguments, object returnValue)
        {
            Method = method;
            Arguments = arguments;
            ReturnValue = returnValue;
        }

        public MethodInfo Method { get; }

        public object[] Arguments { get; }

        public object ReturnValue { get; set; }
    }
}
