// Stand-in for the host application's plug-in API: not the real product.
namespace Maps.Plugins.Data.Job
{
    using System;
    using System.Runtime.Serialization;
    using Maps.Common.PerseusBase;
    using Maps.Plugins.Interfaces;

    /// <summary>
    /// Base of plug-in jobs: the state a job director and its engine read and write.
    /// </summary>
    [DataContract(IsReference = true)]
    public abstract class JobBase : IJob
    {
        [DataMember]
        public Guid Id { get; set; } = Guid.NewGuid();

        [DataMember]
        public Guid PluginGuid { get; set; }

        public virtual string DisplayName => GetType().Name;

        [DataMember]
        public bool UsesMicroscope { get; set; }

        [DataMember]
        public bool CanBeStarted { get; set; }

        [DataMember]
        public bool IsScheduled { get; set; }

        [DataMember]
        public JobState JobState { get; set; }

        [DataMember]
        public double Progress { get; set; }

        [DataMember]
        public string ErrorMessage { get; set; }
    }
}
