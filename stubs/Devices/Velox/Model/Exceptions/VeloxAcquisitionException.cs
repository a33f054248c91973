// Stand-in for the Velox analytics library: not the real product.
using System;

namespace Maps.Analytics.Velox.Model.Exceptions
{
    /// <summary>An acquisition failed; Recommendation tells the user what to do.</summary>
    public class VeloxAcquisitionException : Exception
    {
        public VeloxAcquisitionException(string message, string recommendation = null, Exception innerException = null)
            : base(message, innerException)
        {
            Recommendation = recommendation;
        }

        public string Recommendation { get; }
    }
}
