/*
 * Reads a measurement setup CSV into MeasurementSetupCsv rows with CsvHelper, matching columns by
 * the Name attribute headers under the invariant culture. Open rejects the file if any row has an
 * empty Template. It turns CsvHelper conversion failures into a CsvParseException that names the
 * value, the property and the expected type. Each row hands its tag fields out through
 * GetMiningTagValue.
 */
using CsvHelper;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using CsvHelper.Configuration.Attributes;
using CsvHelper.TypeConversion;

namespace Maps.Analytics.Plugin.Common.CsvParser
{
    public class CsvParseException : Exception
    {
        public string ParseError { get; }

        /// <summary>
        /// The text is kept only in ParseError; the base Exception gets no message, so read
        /// ParseError for it.
        /// </summary>
        public CsvParseException(string message)
        {
            ParseError = message;
        }
    }

    public class MeasurementSetupCsvParser : IMeasurementSetupCsvParser
    {
        /// <summary>
        /// Only conversion errors become CsvParseException; a missing file and the empty Template
        /// check surface as their own exceptions.
        /// </summary>
        public List<MeasurementSetupCsv> Open(string path)
        {
            try
            {
                using (var reader = new StreamReader(path))
                using (var csv = new CsvReader(reader, System.Globalization.CultureInfo.InvariantCulture, false))
                {
                    // ToArray reads every row while the reader is still open, because GetRecords
                    // is lazy; a bad value therefore throws here, inside the try.
                    var records = csv.GetRecords<MeasurementSetupCsv>().ToArray();
                    // Only an exact empty string fails; a null Template does not trip this test.
                    if (records.Any(r => r.Template == ""))
                    {
                        throw new ApplicationException("Empty Template field");
                    }

                    return records.ToList();
                }
            }
            catch (TypeConverterException ex)
            {
                // Member.Name is the C# property name, not the CSV header, so a bad "Sample
                // Weight" cell reports SampleWeight.
                var memberName = ex.MemberMapData.Member.Name;
                var memberType = ex.MemberMapData.Type.Name;
                var memberText = ex.Text;

                // Only Double is reworded, so "abc" in Sample Weight gives "'abc' is an invalid
                // value for SampleWeight. It must be a numerical value." A bad Hole Position
                // reports Int32.
                if (memberType == nameof(Double))
                {
                    memberType = "numerical";
                }

                throw new CsvParseException($"'{memberText}' is an invalid value for {memberName}. It must be a {memberType} value.");
            }
        }
    }

    /// <summary>
    /// One CSV row; each Name attribute gives the header text a column must carry to fill that
    /// property.
    /// </summary>
    public class MeasurementSetupCsv
    {
        [Name("Hole Position")]
        public int HolePosition { get; set; }

        [Name("Survey Name")]
        public string SurveyName { get; set; }

        [Name("Survey Description")]
        public string SurveyDescription { get; set; }

        [Name("Sample Name")]
        public string SampleName { get; set; }

        [Name("Sample Description")]
        public string SampleDescription { get; set; }

        [Name("Sample Weight")]
        [Default(100.0)] // For when the exported CSV file omits these fields. Also models before 3.23 didn't need these fields
        public double SampleWeight { get; set; }

        [Name("Size fraction")]
        public string SizeFraction { get; set; }

        [Name("Size fraction Weight %")]
        [Default(100.0)] // For when the exported CSV file omits these fields. Also models before 3.23 didn't need these fields
        public double SizeFractionWeight { get; set; }

        [Name("Mineralogy Project Name")]
        public string MineralogyProjectName { get; set; }

        [Name("Replicate")]
        public string Replicate { get; set; }

        [Name("Template")]
        public string Template { get; set; }

        [Name("Sample Code")]
        public string SampleCode { get; set; }

        /// <summary>
        /// Returns the field behind a tag: the two weights come back as boxed doubles, the rest as
        /// strings. HolePosition, Template and SampleCode have no tag, and an unlisted tag throws
        /// NotImplementedException.
        /// </summary>
        public object GetMiningTagValue(MiningTag miningTag)
        {
            switch (miningTag)
            {
                case MiningTag.MineralogyProjectName:
                    return MineralogyProjectName;
                case MiningTag.Survey:
                    return SurveyName;
                case MiningTag.Sample:
                    return SampleName;
                case MiningTag.SampleWeight:
                    return SampleWeight;
                case MiningTag.SizeFraction:
                    return SizeFraction;
                case MiningTag.SizeFractionWeightPercentage:
                    return SizeFractionWeight;
                case MiningTag.Replicate:
                    return Replicate;
                case MiningTag.SurveyDescription:
                    return SurveyDescription;
                case MiningTag.SampleDescription:
                    return SampleDescription;
                default:
                    throw new NotImplementedException($"Missing implementation for getting value for a mining tag: {miningTag}");
            }
        }
    }
}
