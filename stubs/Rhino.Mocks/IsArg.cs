// Stand-in for Rhino.Mocks (test doubles over Castle DynamicProxy): not the real product.
using Rhino.Mocks.Constraints;

namespace Rhino.Mocks
{
    /// <summary>Each member pushes a constraint for the next recorded call and returns default(T).</summary>
    public sealed class IsArg<T>
    {
        internal IsArg()
        {
        }

        public T Anything
        {
            get
            {
                Recorder.Push(new ArgConstraint(actual => true));
                return default(T);
            }
        }

        public T Equal(object expected)
        {
            Recorder.Push(new ArgConstraint(actual => Equals(expected, actual)));
            return default(T);
        }
    }
}
