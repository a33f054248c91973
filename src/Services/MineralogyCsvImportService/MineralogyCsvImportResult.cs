/*
 * Immutable outcome of a mineralogy CSV import: a success flag, an optional error message and a
 * cancellation flag, all set once in the constructor.
 */
namespace Maps.Analytics.Plugin.Services.MineralogyCsvImportService
{
    public class MineralogyCsvImportResult : IMineralogyCsvImportResult
    {
        public bool Succeeded { get; }
        public bool Cancelled { get; }

        public string ErrorMessage { get; }

        public MineralogyCsvImportResult(bool succeeded, string errorMessage = null, bool cancelled = false)
        {
            Succeeded = succeeded;
            ErrorMessage = errorMessage;
            Cancelled = cancelled;
        }
    }
}
