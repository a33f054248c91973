// Stand-in shared by the device stand-ins (FDI devices, Velox): not the real product.
using System.Collections.Generic;
using System.Linq;
using Fdi.Interface.Dataset.Parameters;

namespace Maps.Stubs.Devices
{
    /// <summary>A text parameter; with choices, valid only when it is one of them.</summary>
    public class TextParameter : StandInParameter<string>, ISystemType, IProcessingRecipe, IAcquisitionMode
    {
        private readonly List<string> choices;

        public TextParameter(string name, string value, params string[] choices)
            : base(value, v => choices.Length == 0 || choices.Contains(v) ? null : $"{name} must be one of: {string.Join(", ", choices)}.")
        {
            this.choices = choices.ToList();
        }

        public IList<string> GetAvailableAcquisitionModes() => choices;
    }
}
