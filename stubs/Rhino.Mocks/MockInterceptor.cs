// Stand-in for Rhino.Mocks (test doubles over Castle DynamicProxy): not the real product.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using Castle.DynamicProxy;

namespace Rhino.Mocks
{
    /// <summary>The state of one mock: its stubs and expectations, the calls made, property values and event handlers.</summary>
    internal sealed class MockInterceptor : IInterceptor
    {
        private readonly object sync = new object();
        private readonly bool isStub;
        private readonly List<Expectation> expectations = new List<Expectation>();
        private readonly List<Tuple<MethodInfo, object[]>> calls = new List<Tuple<MethodInfo, object[]>>();
        private readonly Dictionary<string, object> properties = new Dictionary<string, object>();
        private readonly Dictionary<string, Delegate> handlers = new Dictionary<string, Delegate>();

        internal MockInterceptor(bool isStub)
        {
            this.isStub = isStub;
        }

        internal static MockInterceptor Of(object mock)
        {
            var interceptor = (mock as IProxyTargetAccessor)?.GetInterceptors().OfType<MockInterceptor>().FirstOrDefault();
            if (interceptor == null)
            {
                throw new InvalidOperationException("The object is not a mock made by MockRepository.");
            }
            return interceptor;
        }

        public void Intercept(IInvocation invocation)
        {
            var method = invocation.GetConcreteMethod();
            var arguments = (object[])invocation.Arguments.Clone();
            var defaultValue = method.ReturnType.IsValueType && method.ReturnType != typeof(void)
                ? Activator.CreateInstance(method.ReturnType)
                : null;
            invocation.ReturnValue = defaultValue;
            if (Recorder.TryRecord(invocation.Proxy, this, method, arguments))
            {
                return;
            }
            Expectation expectation = null;
            lock (sync)
            {
                calls.Add(Tuple.Create(method, arguments));
                var name = method.Name;
                var key = method.DeclaringType.FullName + "." + name.Substring(name.IndexOf('_') + 1);
                // Event subscriptions are kept for Raise and are never matched against
                // expectations. An Expect on an event subscription is therefore never counted here
                // and fails VerifyAllExpectations, while Rhino Mocks counts it. AssertWasCalled
                // still finds it through the call list.
                if (IsEventAccessor(method))
                {
                    handlers.TryGetValue(key, out var handler);
                    handlers[key] = name.StartsWith("add_")
                        ? Delegate.Combine(handler, (Delegate)arguments[0])
                        : Delegate.Remove(handler, (Delegate)arguments[0]);
                    return;
                }
                if (isStub && method.IsSpecialName && name.StartsWith("set_") && arguments.Length == 1)
                {
                    properties[key] = arguments[0];
                }
                else if (isStub && method.IsSpecialName && name.StartsWith("get_") && properties.TryGetValue(key, out var value))
                {
                    invocation.ReturnValue = value;
                    return;
                }
                expectation = Find(method, arguments);
            }
            if (expectation == null)
            {
                return;
            }
            var result = expectation.HasReturn ? expectation.ReturnValue : defaultValue;
            if (expectation.WhenCalled != null)
            {
                var call = new MethodInvocation(method, arguments, result);
                expectation.WhenCalled(call);
                result = call.ReturnValue;
            }
            invocation.ReturnValue = result ?? defaultValue;
        }

        internal void Add(Expectation expectation)
        {
            lock (sync)
            {
                expectations.Add(expectation);
            }
        }

        internal void Verify()
        {
            lock (sync)
            {
                var failed = expectations.FirstOrDefault(e => e.Violated || (e.IsExpect && e.Count < e.Min));
                if (failed != null)
                {
                    throw new ExpectationViolationException(
                        failed + "; Expected #" + failed.Min + (failed.Max > failed.Min ? " or more" : "") + ", Actual #" + failed.Count + ".");
                }
            }
        }

        internal IList<object[]> CallsTo(Expectation query, bool matchArguments)
        {
            lock (sync)
            {
                return calls
                    .Where(c => matchArguments ? query.Matches(c.Item1, c.Item2) : query.Method.Equals(c.Item1))
                    .Select(c => c.Item2)
                    .ToList();
            }
        }

        internal void Raise(MethodInfo eventAccessor, object sender, EventArgs args)
        {
            if (!IsEventAccessor(eventAccessor))
            {
                throw new InvalidOperationException("Raise needs an event subscription: x => x.Event += null.");
            }
            Delegate handler;
            lock (sync)
            {
                handlers.TryGetValue(eventAccessor.DeclaringType.FullName + "." + eventAccessor.Name.Substring(4), out handler);
            }
            try
            {
                handler?.DynamicInvoke(sender, args);
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }

        private static bool IsEventAccessor(MethodInfo method)
        {
            var parameters = method.GetParameters();
            return method.IsSpecialName && (method.Name.StartsWith("add_") || method.Name.StartsWith("remove_"))
                && parameters.Length == 1 && typeof(Delegate).IsAssignableFrom(parameters[0].ParameterType);
        }

        private Expectation Find(MethodInfo method, object[] arguments)
        {
            foreach (var expectation in expectations.Where(e => e.Matches(method, arguments)))
            {
                if (expectation.Max == 0)
                {
                    expectation.Violated = true;
                    throw new ExpectationViolationException(
                        Expectation.Describe(method, arguments) + "; Expected #0, Actual #1.");
                }
                if (expectation.Count < expectation.Max)
                {
                    expectation.Count++;
                    return expectation;
                }
            }
            return null;
        }
    }
}
