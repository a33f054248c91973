// Stand-in for the maker's NanoMineral model (missing database data): not the real product.
using System;

namespace NanoMineralModel
{
    /// <summary>Thrown when a database lacks a row the caller needs.</summary>
    public class MissingDataException : Exception
    {
        public MissingDataException(string message)
            : base(message)
        {
        }
    }
}
