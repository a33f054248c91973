using Maps.Analytics.Plugin.Common;
using Maps.Analytics.Plugin.Services.TemplateService.Template;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Maps.Analytics.Plugin.Services.ConfigurationService
{
    /// <summary>
    /// Defines <see cref="Configuration" />.
    /// </summary>
    [Serializable]
    [DataContract(IsReference = true)]
    public class Configuration
    {
        /// <summary>
        /// The initializers run only for objects created with new. DataContract deserialization
        /// skips constructors and initializers, so missing members load as 0, null or false.
        /// </summary>
        private double defaultAdditiveOpacity = 0.5;
        private List<string> defaultNanominServiceEndpoints;
        private FdiType selectedFdi;
        private bool isVeloxSelected;
        private List<AnalyticsTemplate> templates = new List<AnalyticsTemplate>();
        private string mineralogyTileSetExportLocation;
        private string mineralogyExportStagingArea;
        private bool bseCalibrationSupported;
        /// <summary>
        /// This value stays "8:7" only for new objects; loaded settings without the member get
        /// null.
        /// </summary>
        private string aspectRatio = "8:7";

        /// <summary>
        /// Gets or sets the selected FDI.
        /// </summary>
        [DataMember]
        public FdiType SelectedFdi
        {
            get => selectedFdi;
            set
            {
                selectedFdi = value;
                Changed?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Gets or sets whether Velox analytics provider is selected or not.
        /// </summary>
        [DataMember]
        public bool IsVeloxSelected
        {
            get => isVeloxSelected;
            set
            {
                isVeloxSelected = value;
                Changed?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Gets or sets Flag to indicate if BSE calibration is supported or not.
        /// </summary>
        [DataMember]
        public bool BseCalibrationSupported
        {
            get => bseCalibrationSupported;
            set
            {
                bseCalibrationSupported = value;
                Changed?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Gets or sets the Analytics templates.
        /// </summary>
        [DataMember]
        public List<AnalyticsTemplate> Templates
        {
            get => templates;
            set
            {
                // Handlers move from the old list to the new one, so only templates in the current
                // list trigger saves. Templates added straight to the list do not until the list
                // is assigned again.
                if (templates != null)
                {
                    foreach (var template in templates)
                    {
                        template.Changed -= AnalyticsTemplate_Changed;
                    }
                }
                templates = value;
                if (templates != null)
                {
                    foreach (var template in templates)
                    {
                        template.Changed += AnalyticsTemplate_Changed;
                    }
                }
                Changed?.Invoke(this, EventArgs.Empty);
            }
        }

        private void AnalyticsTemplate_Changed(object sender, EventArgs e)
        {
            Changed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Invoked when any configuration has changed
        /// </summary>
        public event EventHandler Changed;

        public event EventHandler MineralogyTileSetExportLocationChanged;

        /// <summary>
        /// Gets or sets the default additive opacity.
        /// </summary>
        [DataMember]
        public double DefaultAdditiveOpacity
        {
            get => defaultAdditiveOpacity;
            set
            {
                defaultAdditiveOpacity = value;
                Changed?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Gets or sets a location for the mineralogy export jobs
        /// </summary>
        [DataMember]
        public string MineralogyTileSetExportLocation
        {
            get => mineralogyTileSetExportLocation;
            set
            {
                mineralogyTileSetExportLocation = value;
                Changed?.Invoke(this, EventArgs.Empty);
                // Changed is raised before the location-specific event, so the value is already
                // stored when location listeners run.
                MineralogyTileSetExportLocationChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Gets or sets a location for the Mineralogy Export Staging Areas
        /// </summary>
        [DataMember]
        public string MineralogyExportStagingArea
        {
            get => mineralogyExportStagingArea;
            set
            {
                mineralogyExportStagingArea = value;
                Changed?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Gets or sets the list of remote service endpoints to check
        /// </summary>
        [DataMember]
        public List<string> NanominServiceEndpoints
        {
            get => defaultNanominServiceEndpoints;
            set
            {
                defaultNanominServiceEndpoints = value;
                Changed?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Aspect ratio for the image exports
        /// </summary>
        [DataMember]
        public string AspectRatio
        {
            get => aspectRatio;
            set
            {
                aspectRatio = value;
                Changed?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
