namespace Brimeto.Coordinates.Model
{
	public enum ZoneAzimuthType
	{
		AzimuthUnknown = -1,
		AzimuthAtCentreOfProjection = 0,
		AzimuthAtEquator = 1,
		AzimuthBetweenTwoPoints = 2
	}
}
