using Fdi.Interface.ApplicationLogger;

namespace Maps.Analytics.Plugin.Services.FdiLoggerService
{
    /// <summary>
    /// The logger handed to the FDIs: forwards their log messages to Maps' loggers.
    /// </summary>
    public interface IFdiLoggerService : IApplicationLogger
    {
    }
}
