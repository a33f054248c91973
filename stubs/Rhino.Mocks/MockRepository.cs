// Stand-in for Rhino.Mocks (test doubles over Castle DynamicProxy): not the real product.
using Castle.DynamicProxy;

namespace Rhino.Mocks
{
    /// <summary>
    /// Creates test doubles. Both kinds are dynamic (an unmatched call returns the default value);
    /// a stub also remembers what is assigned to its get/set properties, a mock ignores it.
    /// </summary>
    public static class MockRepository
    {
        private static readonly ProxyGenerator Generator = new ProxyGenerator();

        public static T GenerateStub<T>() where T : class
        {
            return Create<T>(true);
        }

        public static T GenerateMock<T>() where T : class
        {
            return Create<T>(false);
        }

        private static T Create<T>(bool isStub) where T : class
        {
            var interceptor = new MockInterceptor(isStub);
            return typeof(T).IsInterface
                ? (T)Generator.CreateInterfaceProxyWithoutTarget(typeof(T), interceptor)
                : (T)Generator.CreateClassProxy(typeof(T), interceptor);
        }
    }
}
