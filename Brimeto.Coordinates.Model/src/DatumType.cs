using System;
using System.Linq;

namespace Brimeto.Coordinates.Model
{
	/// <summary>
	/// Several names share one value. Parsing any alias yields the canonical member, but formatting
	/// such a value may print any of its names. Three and Five have values of their own.
	/// </summary>
	public enum DatumType
	{
		/// <summary>
		/// Unknown Type
		/// </summary>
		Unknown = -1, 

		/// <summary>
		/// WGS84 Type
		/// </summary>
		Wgs84 = 0, 

		/// <summary>
		/// Simple Molodensky Defination.
		/// </summary>
		Molodensky = 1,
		
		/// <summary>
		/// SEa + SNA model
		/// </summary>
		MultipleRegression = 2,
		
		/// <summary>
		/// A full 7 parameter definition
		/// </summary>
		SevenParameter = 3,
		
		/// <summary>
		/// No parameters 
		/// </summary>
		GridDatum = 4, 

		/// <summary>
		/// Datum defintion built from corrections file (RTCM format)
		/// </summary>
		RtcmDatum = 5,

		// The names other versions of the model give these types
		None = Unknown,
		NoDatum = Unknown,
		NoSelection = Unknown,
		Unset = Unknown,
		WGS1984 = Wgs84,
		NoShift = Wgs84,
		ThreeParameter = Molodensky,
		Grid = GridDatum,
		Local = GridDatum,
		Transformation = GridDatum,
		RTCM = RtcmDatum,
		RTCM3030 = RtcmDatum,

		// Types only other versions of the model have
		Three = 6,
		Five = 7
	}
}
