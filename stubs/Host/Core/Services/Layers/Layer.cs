// Stand-in for the host application's services (in memory, for an example host and tests): not the real product.
namespace Maps.Plugins.Services.Host
{
    using System;
    using System.Windows.Media;
    using Fei.Types;
    using Maps.Plugins.DataTypes;
    using Maps.Plugins.Interfaces;

    /// <summary>
    /// A layer held in memory.
    /// </summary>
    public class Layer : ILayer
    {
        private string displayName;

        public Layer(string displayName, Guid pluginGuid = default(Guid))
        {
            this.displayName = displayName;
            PluginGuid = pluginGuid;
        }

        public event EventHandler DisplayNameChanged;

        public Guid Guid { get; } = Guid.NewGuid();

        public string DisplayName
        {
            get => displayName;
            set
            {
                if (displayName != value)
                {
                    displayName = value;
                    DisplayNameChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public Guid PluginGuid { get; }

        public LayerPermission Permissions { get; set; }

        public PositionValue StagePosition { get; set; } = new PositionValue(0, 0, 0, 0, 0, 0);

        public AngleValue LayerRotation { get; set; } = new AngleValue(0);

        public LengthValue Width { get; set; } = new LengthValue(0);

        public LengthValue Height { get; set; } = new LengthValue(0);

        public Matrix AggregatedTransform { get; set; } = Matrix.Identity;

        public override string ToString() => $"{GetType().Name} '{DisplayName}'";
    }
}
