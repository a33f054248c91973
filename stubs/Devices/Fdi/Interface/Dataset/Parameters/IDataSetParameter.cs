// Stand-in for the analytics device interface (FDI): not the real product.
using System;

namespace Fdi.Interface.Dataset.Parameters
{
    /// <summary>One dataset parameter: whether the device offers it and whether its value is valid.</summary>
    public interface IDataSetParameter
    {
        bool IsAvailable { get; }

        event EventHandler IsAvailableChanged;

        bool IsValid { get; }

        event EventHandler IsValidChanged;

        string IsValidHint { get; }

        event EventHandler IsValidHintChanged;
    }
}
