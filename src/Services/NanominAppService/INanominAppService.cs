using System.Diagnostics.CodeAnalysis;
using System.IO;

namespace Maps.Analytics.Plugin.Services.NanominAppService
{
    /// <summary>
    /// Methods for controlling NanoMin application
    /// </summary>
    [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "bool", Justification = "Pattern is used widely in Maps")]
    public interface INanominAppService
    {
        /// <summary>
        /// True if connected to the nanominService wcf
        /// </summary>
        bool IsNanominConnected { get; }

        /// <summary>
        /// Installed and connected are separate states. The event reports changes to the
        /// connection.
        /// </summary>
        bool IsNanominInstalled { get; }

        /// <summary>
        /// Starts classification of the tile set with the recipe.
        /// </summary>
        void TriggerClassification(string projectDirectory, string recipe, string tileSetName);

        event System.EventHandler IsConnectedToNanominWcfServiceChanged;

        /// <summary>
        /// Use the hash to find out whether the database has to be fetched again as a stream.
        /// </summary>
        string GetMreDatabaseHash();

        Stream GetMreDatabaseAsStream();
    }
}
