namespace Brimeto.Coordinates.Model
{
	public enum ZoneType
	{
		Unknown = -1,
		Zone = 0,
		AlbersEqualAreaConicZone = 1,
		CassiniZone = 2,
		KrovakZone = 3,
		LambertConformalConic = 4,
		MercatorZone = 5,
		NewZealandMapGridZone = 6,
		ObliqueConformalConicZone = 7,
		ObliqueMercatorAzimuthZone = 8,
		ObliqueStereographicZone = 9,
		PlaneZone = 10,
		PolarStereographicZone = 11,
		RDStereographicZone = 12,
		Site = 13,
		TransverseMercatorZone = 14,
		UnitedKingdomNationalGridZone = 15,
		DenmarkZone = 16,
		HungarianEOVZone = 17,
		DoubleStereographicZone = 18,
		GridZone = 19,
		SnakeGrid = 20,
		LambertConformalConic1Parallel = 21,
		LambertConformalConic2Parallel = 22
	}
}
