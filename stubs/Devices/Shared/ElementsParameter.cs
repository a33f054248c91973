// Stand-in shared by the device stand-ins (FDI devices, Velox): not the real product.
using System.Collections.Generic;
using Fdi.Interface.Dataset.Parameters;

namespace Maps.Stubs.Devices
{
    /// <summary>The element symbols to map; each becomes an image channel.</summary>
    public class ElementsParameter : StandInParameter<List<string>>, IElements
    {
        public ElementsParameter()
            : base(new List<string>())
        {
        }

        public void SetElements(List<string> elements) => Value = new List<string>(elements);

        public IEnumerable<string> GetElements() => Value;
    }
}
