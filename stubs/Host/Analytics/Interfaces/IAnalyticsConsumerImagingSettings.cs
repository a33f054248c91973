// Stand-in for the host application's analytics API: not the real product.
namespace Maps.Plugins.Interfaces.Services.AnalyticsService
{
    /// <summary>
    /// Imaging settings of an analytics consumer.
    /// </summary>
    public interface IAnalyticsConsumerImagingSettings
    {
        bool AreEqual(IAnalyticsConsumerImagingSettings other);

        void Save(string path);
    }
}
