namespace Maps.Analytics.Plugin.Services.MineralogyCsvImportService
{
    public interface IMineralogyCsvImportValidation
    {
        /// <summary>
        /// Check that the system is ready before import, then check the file.
        /// </summary>
        bool IsSystemReadyForImport();

        /// <summary>
        /// Given a csv file, determine that the CSV file can be used to create tilesets
        /// </summary>
        bool ValidateCsvFile(string csvFile, out string userFriendlyValidationMessage);
    }
}
