/*
 * Tests MeasurementSetupCsvParser.Open against fixed CSV files: a good file must yield one record,
 * three bad files must throw, and a defaults file must yield weights of 100. Each test builds its
 * own parser, so no state is shared between tests.
 */
using Maps.Analytics.Plugin.Common.CsvParser;
using NUnit.Framework;
using System;
using System.IO;
namespace Maps.Analytics.Plugin.Common.CsvParser
{
    [TestFixture]
    class MeasurementSetupCsvParserTests
    {
        [Test]
        public void ValidCsvCanBeLoaded()
        {
            var parser = new MeasurementSetupCsvParser();
            // The path starts at TestContext.CurrentContext.TestDirectory, so the "test data"
            // files must be copied beside the test assembly under Common/CsvParser.
            var csvData =
                parser.Open(Path.Combine(NUnit.Framework.TestContext.CurrentContext.TestDirectory, "Common", "CsvParser",
                    "test data", "test good.csv"));
            // The good file must produce exactly one record, so adding rows to it breaks this
            // count.
            Assert.AreEqual(1, csvData.Count);
        }

        [Test]
        public void InvalidCsvThrows()
        {
            var parser = new MeasurementSetupCsvParser();
            // Assert.Throws matches the exact type ApplicationException, so a derived exception
            // type thrown here fails the test.
            Assert.Throws<ApplicationException>(() =>
            {
                parser.Open(Path.Combine(NUnit.Framework.TestContext.CurrentContext.TestDirectory, "Common", "CsvParser",
                    "test data", "test bad.csv"));

            });
        }

        [Test]
        public void InvalidHoleThrows()
        {
            var parser = new MeasurementSetupCsvParser();
            Assert.Throws<CsvParseException>(() =>
            {
                parser.Open(Path.Combine(NUnit.Framework.TestContext.CurrentContext.TestDirectory, "Common", "CsvParser",
                    "test data", "test bad2.csv"));

            });
        }
        [Test]
        public void InvalidStringForDoubleThrows()
        {
            var parser = new MeasurementSetupCsvParser();
            Assert.Throws<CsvParseException>(() =>
            {
                parser.Open(Path.Combine(NUnit.Framework.TestContext.CurrentContext.TestDirectory, "Common", "CsvParser",
                    "test data", "test bad3.csv"));

            });
        }

        [Test]
        public void EmptySampleWeightAndSizeFractionWeightHasDefault()
        {
            var parser = new MeasurementSetupCsvParser();
            var data = parser.Open(Path.Combine(NUnit.Framework.TestContext.CurrentContext.TestDirectory, "Common", "CsvParser",
                "test data", "test default.csv"));
            // Only the first record is checked, and both of its weights must equal 100.
            Assert.AreEqual(100, data[0].SampleWeight);
            Assert.AreEqual(100, data[0].SizeFractionWeight);
        }
    }
}
