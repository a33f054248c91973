// Stand-in for Rhino.Mocks (test doubles over Castle DynamicProxy): not the real product.
using System;
using System.Collections.Generic;

namespace Rhino.Mocks
{
    /// <summary>Setting up, raising events on and checking the calls of a mock made by MockRepository.</summary>
    public static class RhinoMocksExtensions
    {
        public static IMethodOptions<R> Stub<T, R>(this T mock, Func<T, R> action) where T : class
        {
            return Setup<T, R>(mock, m => action(m), false);
        }

        public static IMethodOptions<object> Stub<T>(this T mock, Action<T> action) where T : class
        {
            return Setup<T, object>(mock, action, false);
        }

        public static IMethodOptions<R> Expect<T, R>(this T mock, Func<T, R> action) where T : class
        {
            return Setup<T, R>(mock, m => action(m), true);
        }

        public static IMethodOptions<object> Expect<T>(this T mock, Action<T> action) where T : class
        {
            return Setup<T, object>(mock, action, true);
        }

        public static void Raise<T>(this T mock, Action<T> eventSubscription, object sender, EventArgs args) where T : class
        {
            var subscription = Recorder.Record(mock, eventSubscription);
            subscription.Owner.Raise(subscription.Method, sender, args);
        }

        /// <summary>
        /// Rhino Mocks also has AssertWasNotCalled and an overload here taking method options; this
        /// stub has only this form.
        /// </summary>
        public static void AssertWasCalled<T>(this T mock, Action<T> action) where T : class
        {
            var query = Recorder.Record(mock, action);
            if (query.Owner.CallsTo(query, true).Count == 0)
            {
                throw new ExpectationViolationException("Expected that " + query + " would be called, but it was not found.");
            }
        }

        public static void VerifyAllExpectations(this object mock)
        {
            MockInterceptor.Of(mock).Verify();
        }

        public static IList<object[]> GetArgumentsForCallsMadeOn<T>(this T mock, Action<T> action) where T : class
        {
            var query = Recorder.Record(mock, action);
            return query.Owner.CallsTo(query, false);
        }

        private static IMethodOptions<R> Setup<T, R>(T mock, Action<T> action, bool expect) where T : class
        {
            var expectation = Recorder.Record(mock, action);
            if (expect)
            {
                expectation.IsExpect = true;
                expectation.Min = 1;
                expectation.Max = 1;
            }
            expectation.Owner.Add(expectation);
            return new MethodOptions<R>(expectation);
        }
    }
}
