namespace Brimeto.Coordinates.Model
{
	/// <summary>
	/// Brimeto coordinate system file types
	/// </summary>
	public enum CoordinateSystemFileTypes
	{
		/// <summary>
		/// Geoid
		/// </summary>
		Geoid = 0,
		/// <summary>
		/// Datum Grid Latitude
		/// </summary>
		DatumGridLatitudeShiftGrid = 1,
		/// <summary>
		/// Datum Grid Longitude
		/// </summary>
		DatumGridLongitudeShiftGrid = 2,
		/// <summary>
		/// Datum Grid Height
		/// </summary>
		DatumGridHeightShiftGrid = 3,
		/// <summary>
		/// Datum Grid combined
		/// </summary>
		DatumGridCombinedShiftGrid = 4,

		/// <summary>
		/// RTD - Map projection RTD (map projection final system)
		/// </summary>
		Rtd = 5,

		/// <summary>
		/// Zone northing grid
		/// </summary>
		ZoneNorthGrid = 6,
		/// <summary>
		/// Zone easting grid
		/// </summary>
		ZoneEastGrid = 7,
		/// <summary>
		/// Zone grid
		/// </summary>
		ZoneGrid = 8,
		/// <summary>
		/// Zone shift grid
		/// </summary>
		ZoneShiftGrid = 9,
		/// <summary>
		/// Snake grid
		/// </summary>
		ZoneSnakeGrid = 10,

		// The names other versions of the model give these files
		GeoidFileName = Geoid,
		/// <summary>
		/// These aliases share their target's value. Parsing an alias gives the same member, but
		/// ToString on such a value may print either name. No alias exists for
		/// DatumGridCombinedShiftGrid.
		/// </summary>
		LatitudeShiftGridFileName = DatumGridLatitudeShiftGrid,
		LongitudeShiftGridFileName = DatumGridLongitudeShiftGrid,
		HeightShiftGridFileName = DatumGridHeightShiftGrid,
		RtdFileName = Rtd,
		ZoneNorthGridFileName = ZoneNorthGrid,
		ZoneEastGridFileName = ZoneEastGrid,
		ZoneGridFileName = ZoneGrid,
		ZoneShiftGridFileName = ZoneShiftGrid,
		ZoneSnakeGridFileName = ZoneSnakeGrid
	}
}
