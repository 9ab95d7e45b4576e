namespace Brimeto.Coordinates.Model
{
	/// <summary>
	/// GridAzimuth and Grid share 0 with AzimuthAtCentreOfProjection, and FirstName returns the
	/// first declared name.
	/// </summary>
	public enum ZoneAzimuthType
	{
		AzimuthUnknown = -1,
		AzimuthAtCentreOfProjection = 0,
		AzimuthAtEquator = 1,
		AzimuthBetweenTwoPoints = 2,

		// The names other versions of the model give these types
		None = AzimuthUnknown,
		GridAzimuth = AzimuthAtCentreOfProjection,
		Grid = AzimuthAtCentreOfProjection,
		GeodeticAzimuth = AzimuthAtEquator
	}
}
