// Stand-in for the maker's NanoMineral database (the stored tables, as written to the database file): not the real product.
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using Fei.Applications.NanoMineral.BasicTypes.Models;

namespace Fei.Applications.NanoMineral.Database.Fluent3
{
    /// <summary>All tables of a database file, stored in it as DataContract XML.</summary>
    [DataContract(Namespace = "urn:nanomineral-database")]
    public class XRayDatabaseContent
    {
        public XRayDatabaseContent()
        {
            EnsureTables(default(StreamingContext));
        }

        [DataMember] public int SchemaVersion { get; set; }
        [DataMember] public List<TileSet> TileSets { get; private set; }
        [DataMember] public List<TileSetIdLookup> TileSetIdLookup { get; private set; }
        [DataMember] public List<StagePosition> StagePositions { get; private set; }
        [DataMember] public List<Fiducial> Fiducials { get; private set; }
        [DataMember] public List<MeasuredPoint> MeasuredPoints { get; private set; }
        [DataMember] public List<BseCalibrationEntry> BseCalibrationMeasurementList { get; private set; }
        [DataMember] public List<BseCalibrationReference> BseCalibrationList { get; private set; }
        [DataMember] public List<Recipe> Recipes { get; private set; }

        /// <summary>The SQL statements run on this database, in order (this store keeps them, it runs no SQL).</summary>
        [DataMember] public List<string> ExecutedSql { get; private set; }

        [DataMember] public List<string> AppliedLogicMigrations { get; private set; }

        public static XRayDatabaseContent Load(string filePath)
        {
            using (var stream = File.OpenRead(filePath))
            {
                return (XRayDatabaseContent)new DataContractSerializer(typeof(XRayDatabaseContent)).ReadObject(stream);
            }
        }

        public void Save(string filePath)
        {
            var temporaryFile = filePath + ".tmp";
            using (var stream = File.Create(temporaryFile))
            {
                new DataContractSerializer(typeof(XRayDatabaseContent)).WriteObject(stream, this);
            }

            File.Copy(temporaryFile, filePath, true);
            File.Delete(temporaryFile);
        }

        [OnDeserialized]
        private void EnsureTables(StreamingContext context)
        {
            TileSets = TileSets ?? new List<TileSet>();
            TileSetIdLookup = TileSetIdLookup ?? new List<TileSetIdLookup>();
            StagePositions = StagePositions ?? new List<StagePosition>();
            Fiducials = Fiducials ?? new List<Fiducial>();
            MeasuredPoints = MeasuredPoints ?? new List<MeasuredPoint>();
            BseCalibrationMeasurementList = BseCalibrationMeasurementList ?? new List<BseCalibrationEntry>();
            BseCalibrationList = BseCalibrationList ?? new List<BseCalibrationReference>();
            Recipes = Recipes ?? new List<Recipe>();
            ExecutedSql = ExecutedSql ?? new List<string>();
            AppliedLogicMigrations = AppliedLogicMigrations ?? new List<string>();
        }
    }
}
