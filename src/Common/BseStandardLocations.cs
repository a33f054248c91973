/*
 * Data contracts for BSE calibration standards and their stage positions, serialized with
 * IsReference so shared objects keep their identity in the graph. BseStandardLocations starts with
 * one unset entry per standard name. Each entry holds a stage X and Y in meters after SetPosition
 * is called.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Fei.Applications.Perseus.Base.Types;

namespace Maps.Analytics.Plugin.Common
{
    [DataContract(IsReference = true)]
    public class BseCalibrationStandard
	{
        [DataMember]
        public string StandardName { get; set; }
        [DataMember]
        public string ChemicalFormula { get; set; }
        [DataMember]
        public byte MeasuredBse { get; set; }
        [DataMember]
        public int ChosenIndex { get; set; }
	}

	[DataContract(IsReference = true)]
	public class BseStandardLocation
	{
		[DataMember]
		public string StandardName { get; set; }

		[DataMember]
		public bool IsSet { get; set; }

		[DataMember]
		public double StageX { get; set; }

		[DataMember]
		public double StageY { get; set; }

		/// <summary>
		/// A missing X or Y is stored as 0, and IsSet still becomes true.
		/// </summary>
		public void SetPosition(Position newPosition)
		{
			StageX = newPosition.X?.Meters ?? 0;
			StageY = newPosition.Y?.Meters ?? 0;
			IsSet = true;
		}

		/// <summary>
		/// Rebuilds a position from X and Y only, with the other four arguments null, so any Z or
		/// rotation passed to SetPosition is lost.
		/// </summary>
		public Position GetAsPosition()
		{
			return new Position(
				new Length(StageX, Length.LengthUnit.Meter),
				new Length(StageY, Length.LengthUnit.Meter),
				null,
				null,
				null,
				null);
		}
	}


	[DataContract(IsReference = true)]
	public class BseStandardLocations
	{
		[DataMember]
		public List<BseStandardLocation> StandardLocations { get; set; }

		/// <summary>
		/// Leaves StandardLocations null.
		/// </summary>
		public BseStandardLocations() { }

		public BseStandardLocations(List<string> standards)
		{
			StandardLocations = new List<BseStandardLocation>();
			// Names are copied in order and duplicates are kept as separate entries.
			foreach (var standard in standards)
			{
				StandardLocations.Add(new BseStandardLocation()
				{
					StandardName = standard,
					IsSet = false,
				});
			}
		}
	}
}
