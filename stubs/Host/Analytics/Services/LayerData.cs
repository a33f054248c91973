// Stand-in for the host application's analytics API: not the real product.
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

namespace Maps.Plugins.Services.AnalyticsService
{
    /// <summary>
    /// Analytics data kept with a layer: the id of its dataset.
    /// </summary>
    [Serializable]
    [DataContract(IsReference = true, Name = "LayerData")]
    public class LayerData : INotifyPropertyChanged
    {
        [DataMember]
        private Guid fdiDatasetId;

        public Guid FdiDatasetId
        {
            get { return fdiDatasetId; }
            set
            {
                fdiDatasetId = value;
                OnPropertyChanged();
            }
        }

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
