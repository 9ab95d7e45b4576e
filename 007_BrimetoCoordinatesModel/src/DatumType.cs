using System;
using System.Linq;

namespace Brimeto.Coordinates.Model
{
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
		RtcmDatum = 5
	}
}
