/*
 * Holds the sample area and fiducial number linked to an annotation layer. It is serialized
 * through its two private DataMember fields, and IsReference preserves object identity. Each
 * setter raises PropertyChanged under its own property name via CallerMemberName, even when the
 * value is unchanged.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

namespace Maps.Analytics.Plugin.Services.AnalyticsLayerDataService.DataTypes
{
    [Serializable]
    [DataContract(IsReference = true, Name = "MineralogyFiducialLayerData")]
    public class MineralogyFiducialLayerData : IMineralogyFiducialLayerData, INotifyPropertyChanged
    {                
        [DataMember]
        private Guid sampleAreaId;

        [DataMember] 
        private int fiducialId;

        public Guid SampleAreaId
        {
            get { return sampleAreaId; }
            set
            {
                sampleAreaId = value;
                OnPropertyChanged();
            }
        }

        public int FiducialId
        {
            get { return fiducialId; }
            set
            {
                fiducialId = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The event's backing field is excluded from binary serialization, so subscribers are not
        /// written out along with the data.
        /// </summary>
        [field: NonSerialized]            
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
