// Stand-in for the analytics device interface (FDI): not the real product.
using System;

namespace Fdi.Interface.Exceptions
{
    /// <summary>An acquisition failed; Recommendation tells the user what to do.</summary>
    public class FdiAcquisitionException : Exception
    {
        public FdiAcquisitionException(string message, string recommendation = null, Exception innerException = null)
            : base(message, innerException)
        {
            Recommendation = recommendation;
        }

        public string Recommendation { get; }
    }
}
