// Stand-in for the host application's analytics API: not the real product.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.TileLayer.LayerData;
using Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.VisibleLayerData;

namespace Maps.Plugins.Services.AnalyticsService
{
    /// <summary>
    /// The analytics data the host keeps with a tile layer. Serialized by data contract; the
    /// fields marked DataMember are persisted.
    /// </summary>
    [Serializable]
    [DataContract(IsReference = true, Name = "AnalyticsLayerData")]
    [KnownType(typeof(AnalyticsVisibleLayerProperties))]
    public class AnalyticsLayerData : LayerData, IAnalyticsLayerData
    {
        [DataMember]
        private bool isAcquisitionEnabled;

        [DataMember]
        private string segmentationSettingsName;

        [DataMember]
        private bool skipEdgeParticles;

        [DataMember]
        private string relativePathToBseChannelPyramid;

        [DataMember]
        private string mineralogyProjectName;

        [DataMember]
        private string surveyName;

        [DataMember]
        private string surveyDescription;

        [DataMember]
        private string sampleName;

        [DataMember]
        private string sampleDescription;

        [DataMember]
        private double sampleWeight;

        [DataMember]
        private string sizeFraction;

        [DataMember]
        private double? sizeFractionWeightPercent;

        [DataMember]
        private string replicate;

        [DataMember]
        private ObservableCollection<string> validationErrors;

        [DataMember]
        private IAnalyticsVisibleLayerProperties analyticsVisibleLayerProperties;

        public AnalyticsLayerData()
        {
            OnDeserialized(default(StreamingContext));
        }

        public bool IsAcquisitionEnabled
        {
            get { return isAcquisitionEnabled; }
            set { isAcquisitionEnabled = value; OnPropertyChanged(); }
        }

        public string SegmentationSettingsName
        {
            get { return segmentationSettingsName; }
            set { segmentationSettingsName = value; OnPropertyChanged(); }
        }

        public bool SkipEdgeParticles
        {
            get { return skipEdgeParticles; }
            set { skipEdgeParticles = value; OnPropertyChanged(); }
        }

        public string RelativePathToBseChannelPyramid
        {
            get { return relativePathToBseChannelPyramid; }
            set { relativePathToBseChannelPyramid = value; OnPropertyChanged(); }
        }

        public string MineralogyProjectName
        {
            get { return mineralogyProjectName; }
            set { mineralogyProjectName = value; OnPropertyChanged(); }
        }

        public string SurveyName
        {
            get { return surveyName; }
            set { surveyName = value; OnPropertyChanged(); }
        }

        public string SurveyDescription
        {
            get { return surveyDescription; }
            set { surveyDescription = value; OnPropertyChanged(); }
        }

        public string SampleName
        {
            get { return sampleName; }
            set { sampleName = value; OnPropertyChanged(); }
        }

        public string SampleDescription
        {
            get { return sampleDescription; }
            set { sampleDescription = value; OnPropertyChanged(); }
        }

        public double SampleWeight
        {
            get { return sampleWeight; }
            set { sampleWeight = value; OnPropertyChanged(); }
        }

        public string SizeFraction
        {
            get { return sizeFraction; }
            set { sizeFraction = value; OnPropertyChanged(); }
        }

        public double? SizeFractionWeightPercent
        {
            get { return sizeFractionWeightPercent; }
            set { sizeFractionWeightPercent = value; OnPropertyChanged(); }
        }

        public string Replicate
        {
            get { return replicate; }
            set { replicate = value; OnPropertyChanged(); }
        }

        public IList<string> ValidationErrors => validationErrors;

        public bool MiningTagsAreValid => validationErrors.Count == 0;

        /// <summary>Raised whenever the list of tags in error changes.</summary>
        [field: NonSerialized]
        public event EventHandler MiningTagsAreValidChanged;

        public IAnalyticsVisibleLayerProperties AnalyticsVisibleLayerProperties
        {
            get { return analyticsVisibleLayerProperties; }
            set { analyticsVisibleLayerProperties = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// Takes the values of another layer data; the visible-layer properties are shared, not
        /// copied.
        /// </summary>
        public void CopyFrom(IAnalyticsLayerData source)
        {
            FdiDatasetId = source.FdiDatasetId;
            IsAcquisitionEnabled = source.IsAcquisitionEnabled;
            SegmentationSettingsName = source.SegmentationSettingsName;
            SkipEdgeParticles = source.SkipEdgeParticles;
            RelativePathToBseChannelPyramid = source.RelativePathToBseChannelPyramid;
            MineralogyProjectName = source.MineralogyProjectName;
            SurveyName = source.SurveyName;
            SurveyDescription = source.SurveyDescription;
            SampleName = source.SampleName;
            SampleDescription = source.SampleDescription;
            SampleWeight = source.SampleWeight;
            SizeFraction = source.SizeFraction;
            SizeFractionWeightPercent = source.SizeFractionWeightPercent;
            Replicate = source.Replicate;
            validationErrors.Clear();
            foreach (var tagName in source.ValidationErrors ?? new List<string>())
            {
                validationErrors.Add(tagName);
            }

            AnalyticsVisibleLayerProperties = source.AnalyticsVisibleLayerProperties;
        }

        /// <summary>
        /// The data contract serializer calls no constructor, so the error list and its handler
        /// are set up here as well.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            validationErrors = validationErrors ?? new ObservableCollection<string>();
            validationErrors.CollectionChanged += (sender, args) =>
            {
                MiningTagsAreValidChanged?.Invoke(this, EventArgs.Empty);
                OnPropertyChanged(nameof(MiningTagsAreValid));
            };
        }
    }
}
