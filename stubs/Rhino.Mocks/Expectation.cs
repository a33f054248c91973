// Stand-in for Rhino.Mocks (test doubles over Castle DynamicProxy): not the real product.
using System;
using System.Linq;
using System.Reflection;
using Rhino.Mocks.Constraints;

namespace Rhino.Mocks
{
    /// <summary>One recorded call: a stub (any number of times), an expectation (once unless told) or a query.</summary>
    internal sealed class Expectation
    {
        internal Expectation(MockInterceptor owner, MethodInfo method, object[] arguments, ArgConstraint[] constraints)
        {
            Owner = owner;
            Method = method;
            Arguments = arguments;
            Constraints = constraints;
        }

        internal MockInterceptor Owner { get; }

        internal MethodInfo Method { get; }

        internal object[] Arguments { get; }

        internal ArgConstraint[] Constraints { get; }

        internal bool IgnoreArguments { get; set; }

        internal bool IsExpect { get; set; }

        internal int Min { get; set; }

        internal int Max { get; set; } = int.MaxValue;

        internal int Count { get; set; }

        internal bool Violated { get; set; }

        internal bool HasReturn { get; set; }

        internal object ReturnValue { get; set; }

        internal Action<MethodInvocation> WhenCalled { get; set; }

        internal bool Matches(MethodInfo method, object[] arguments)
        {
            if (!Method.Equals(method))
            {
                return false;
            }
            if (IgnoreArguments)
            {
                return true;
            }
            for (var i = 0; i < arguments.Length; i++)
            {
                // With no Arg constraints, arguments are compared by object.Equals, so an array
                // argument matches only the same array instance. Rhino Mocks compares arrays and
                // collections by their elements.
                var match = Constraints != null ? Constraints[i].Eval(arguments[i]) : Equals(Arguments[i], arguments[i]);
                if (!match)
                {
                    return false;
                }
            }
            return true;
        }

        internal static string Describe(MethodInfo method, object[] arguments)
        {
            var values = arguments.Select(a => a == null ? "null" : a is string ? "\"" + a + "\"" : a.ToString());
            return method.DeclaringType.Name + "." + method.Name + "(" + string.Join(", ", values) + ")";
        }

        public override string ToString()
        {
            return Describe(Method, IgnoreArguments || Constraints != null ? new object[0] : Arguments);
        }
    }
}
