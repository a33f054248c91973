// Stand-in for Rhino.Mocks (test doubles over Castle DynamicProxy): not the real product.
using System;
using System.Collections.Generic;
using System.Reflection;
using Rhino.Mocks.Constraints;

namespace Rhino.Mocks
{
    /// <summary>
    /// Record mode, per thread: while a Stub/Expect/Assert/Raise lambda runs, the call it makes on its
    /// mock is captured (with the Arg constraints pushed for it) instead of being answered.
    /// </summary>
    internal static class Recorder
    {
        [ThreadStatic]
        private static object target;

        [ThreadStatic]
        private static Expectation recorded;

        [ThreadStatic]
        private static List<ArgConstraint> pending;

        internal static void Push(ArgConstraint constraint)
        {
            if (pending == null)
            {
                pending = new List<ArgConstraint>();
            }
            pending.Add(constraint);
        }

        internal static Expectation Record<T>(T mock, Action<T> action)
        {
            MockInterceptor.Of(mock);
            target = mock;
            recorded = null;
            pending = null;
            try
            {
                action(mock);
            }
            finally
            {
                target = null;
                pending = null;
            }
            var call = recorded;
            recorded = null;
            if (call == null)
            {
                throw new InvalidOperationException("The lambda made no call on the mock " + typeof(T).Name + ".");
            }
            return call;
        }

        internal static bool TryRecord(object proxy, MockInterceptor owner, MethodInfo method, object[] arguments)
        {
            if (target == null || !ReferenceEquals(target, proxy))
            {
                return false;
            }
            var constraints = pending;
            pending = null;
            if (constraints != null && constraints.Count != arguments.Length)
            {
                throw new InvalidOperationException("Use Arg<T> for all arguments of " + method.Name + " or for none.");
            }
            recorded = new Expectation(owner, method, arguments, constraints?.ToArray());
            return true;
        }
    }
}
