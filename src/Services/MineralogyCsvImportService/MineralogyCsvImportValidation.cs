/*
 * Checks, before a mineralogy CSV import, that the application can import and that the file is
 * usable, then builds a single message for the user. IsSystemReadyForImport needs a current
 * holder, prompting once to change it, plus an available analytics provider that supports
 * integrated acquisition; otherwise it shows a warning. ValidateCsvFile parses the file, turns
 * parser and IO exceptions into fixed messages, and rejects an empty file. It then checks each
 * row's hole position, its template name and every mining tag, collecting the issues row by row
 * into one text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Maps.Analytics.Plugin.Common;
using Maps.Analytics.Plugin.Common.CsvParser;
using Maps.Analytics.Plugin.Common.MiningTags.Validation;
using Maps.Plugins.Interfaces.Services;
using Maps.Plugins.Interfaces.Services.AnalyticsService;
using Maps.Plugins.Interfaces.Services.DialogService;
using MessageDialog = Maps.Plugins.Interfaces.Services.DialogFactoryService.Dialogs.MessageDialog;
using Maps.Plugins.Interfaces;

namespace Maps.Analytics.Plugin.Services.MineralogyCsvImportService
{
    public class MineralogyCsvImportValidation : IMineralogyCsvImportValidation
    {
        private readonly IHolderService holderService;
        private readonly IMeasurementSetupCsvParser measurementSetupCsvParser;
        private readonly ITileSetTemplatesService tileSetTemplatesService;
        private readonly IMiningTagValidationFactory miningTagValidationFactory;
        private readonly IAnalyticsService analyticsService;
        private readonly IDialogService dialogService;
        private readonly ICoreDialogService coreDialogService;

        public MineralogyCsvImportValidation(
            IHolderService holderService, IMeasurementSetupCsvParser measurementSetupCsvParser, ITileSetTemplatesService tileSetTemplatesService,
            IMiningTagValidationFactory miningTagValidationFactory, IAnalyticsService analyticsService, IDialogService dialogService,
            ICoreDialogService coreDialogService)
        {
            this.holderService = holderService;
            this.measurementSetupCsvParser = measurementSetupCsvParser;
            this.tileSetTemplatesService = tileSetTemplatesService;
            this.miningTagValidationFactory = miningTagValidationFactory;
            this.analyticsService = analyticsService;
            this.dialogService = dialogService;
            this.coreDialogService = coreDialogService;
        }

        public bool IsSystemReadyForImport()
        {
            if (holderService.CurrentHolder == null)
            {
                // The holder is read again after the prompt, because the user may have picked one;
                // only a holder that is still missing stops the import.
                coreDialogService.PromptToChangeProjectHolder();
                if (holderService.CurrentHolder == null)
                {
                    return false;
                }
            }

            // The || short-circuits, so Current is read only when the service reports that it is
            // available.
            if (!analyticsService.IsAvailable || !analyticsService.Current.IntegratedAcquistionSupported)
            {
                dialogService.ShowMessage("Missing Connection",
                    "An analtyics provider must be selected and connected in order to import the csv file. Go to Options > Settings > Analytics and choose a provider.",
                    MessageDialog.ButtonPreset.Ok,
                    MessageDialog.DialogIcon.Warning);
                return false;
            }

            return true;
        }

        public bool ValidateCsvFile(string csvFile, out string userFriendlyValidationMessage)
        {
            List<MeasurementSetupCsv> csvData;
            try
            {
                // Parser errors carry their own text, while an ApplicationException is always
                // reported as a missing Template value. Any other exception type propagates to the
                // caller.
                csvData = measurementSetupCsvParser.Open(csvFile);
            }
            catch (CsvParseException csvEx)
            {
                userFriendlyValidationMessage = csvEx.ParseError;
                return false;
            }
            catch (ApplicationException)
            {
                userFriendlyValidationMessage = "A value for 'Template' must be set for each entry";
                return false;
            }
            catch (IOException)
            {
                userFriendlyValidationMessage = "Make sure the file exists and is not open in another program.";
                return false;
            }

            // A file that parses with no entries is rejected before the per-row checks run.
            if (csvData.Count == 0)
            {
                userFriendlyValidationMessage = "No entries were found in the Mineralogy Measurement template file.";
                return false;
            }

            if (!ValidateCsvData(csvData, out string validationErrorMessage))
            {
                userFriendlyValidationMessage = validationErrorMessage;
                return false;
            }

            // Null signals success; on failure this holds the message built from the row issues.
            userFriendlyValidationMessage = null;
            return true;
        }

        private bool ValidateCsvData(IEnumerable<MeasurementSetupCsv> data, out string userFriendlyValidationErrorMessage)
        {
            Dictionary<int, List<string>> rowToIssueCollection = new Dictionary<int, List<string>>();

            // Row numbers count parsed entries from 1, in the order the parser returns them.
            int row = 1;
            int minHolderPosition = 1;
            // Assumes a current holder, which IsSystemReadyForImport ensures. Only non-reference
            // sample areas count; for example, 6 areas including 1 reference point give positions
            // 1 to 5.
            int maxHolderPosition = holderService.CurrentHolder.SampleAreaDefinitons.Where(s => !s.IsReferencePoint).ToList().Count;
            foreach (MeasurementSetupCsv info in data)
            {
                List<string> validationIssues = new List<string>();

                if (info.HolePosition < minHolderPosition || info.HolePosition > maxHolderPosition)
                {
                    validationIssues.Add($"Hole Position is out of range of the holder. Must be between {minHolderPosition} and {maxHolderPosition}");
                }

                // An empty template is allowed. A named template must match a display name
                // exactly, the same lookup the import later does with First.
                if (!string.IsNullOrEmpty(info.Template))
                {
                    var tileSetTemplate = tileSetTemplatesService.Templates.FirstOrDefault(t => t.DisplayName == info.Template);
                    if (tileSetTemplate == null)
                    {
                        validationIssues.Add("Template '" + info.Template + "' not found in Maps");
                    }
                }

                // Every check runs for every row, so a single row can report several issues.
                if (!ValidateMiningTags(info, out List<string> miningTagIssues))
                {
                    validationIssues.AddRange(miningTagIssues);
                }

                if (validationIssues.Count > 0)
                {
                    // Only rows with issues are added, and each row number is used once because
                    // row always increments.
                    rowToIssueCollection.Add(row, validationIssues);
                }

                row++;
            }

            userFriendlyValidationErrorMessage = BuildUserFriendlyValidationErrorMessage(rowToIssueCollection);

            // The file is valid only when no row collected any issue; the message is then empty.
            return rowToIssueCollection.Keys.Count == 0;
        }

        private bool ValidateMiningTags(MeasurementSetupCsv data, out List<string> validationMessages)
        {
            validationMessages = new List<string>();

            // Every MiningTag value is checked for each row, using a fresh validator from the
            // factory for each tag.
            foreach (MiningTag tag in Enum.GetValues(typeof(MiningTag)))
            {
                var validationService = miningTagValidationFactory.CreateValidation(tag);

                if (!validationService.Validate(data.GetMiningTagValue(tag), out string validationMessage))
                {
                    validationMessages.Add(validationMessage);
                }
            }

            return validationMessages.Count == 0;
        }

        /// <summary>
        /// Each row with issues becomes a header line "Errors in Row n:" followed by one
        /// tab-indented line per issue.
        /// </summary>
        private string BuildUserFriendlyValidationErrorMessage(Dictionary<int, List<string>> rowToIssueCollection)
        {
            string collectiveMessage = "";
            foreach (KeyValuePair<int, List<string>> rowToIssue in rowToIssueCollection)
            {
                int row = rowToIssue.Key;
                List<string> validationIssues = rowToIssue.Value;

                // A newline goes only between row blocks, so the text has no leading or trailing
                // newline.
                if (collectiveMessage.Length > 0)
                {
                    collectiveMessage += "\n";
                }
                collectiveMessage += $"Errors in Row {row}:";

                foreach (string issue in validationIssues)
                {
                    collectiveMessage += "\n\t" + issue;
                }
            }

            return collectiveMessage;
        }
    }
}
