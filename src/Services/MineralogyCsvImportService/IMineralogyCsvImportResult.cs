/*
 * Outcome of a CSV import: success flag, error message and cancellation flag.
 */
namespace Maps.Analytics.Plugin.Services.MineralogyCsvImportService
{
    public interface IMineralogyCsvImportResult
    {
        bool Succeeded { get; }

        string ErrorMessage { get; }

        bool Cancelled { get; }
    }
}
