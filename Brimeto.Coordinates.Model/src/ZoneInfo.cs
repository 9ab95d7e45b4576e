/*
 * Holds the parameters of one map projection zone on top of ZoneX. The origin latitude, longitude,
 * northing, easting and scale read an explicitly set value first and otherwise fall back to
 * built-in constants chosen by ZoneType. IsValid uses those same getters to decide whether the
 * zone has every parameter its ZoneType needs, treating null and MISSING_VALUE as absent. Clone,
 * Equals and GetHashCode cover the full parameter set, and ProximityToOrigin measures the
 * great-circle distance from a point to the zone origin.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
namespace Brimeto.Coordinates.Model
{
	/// <summary>
	/// Makes a Zone into a Usable Datastructure.
	/// </summary>
	public class ZoneInfo : ZoneX
	{
		#region "Constants"

		/// <summary>
		/// This is a high value that looks like normal value, but is not, for detecting missing values
		/// </summary>
		protected static readonly double MISSING_VALUE = -9.99E+27;

		//--------------------------------------------------------------------------------------------------------------------------------
		//
		//	Constant values for Zone setup
		//
		//--------------------------------	----------------------------------------------------------------------------------------------
		private static readonly double NZMG_LAT = -41.0;
		/// <summary>
		/// The getters return these per-zone constants only while the matching backing field is
		/// null, so an explicitly set value always wins.
		/// </summary>
		private static readonly double NZMG_LON =  173.0;
		private static readonly double NZMG_NORTH = 6023150.0;
		private static readonly double NZMG_EAST = 2510000.0;
		private static readonly double NZMG_SCALE = 1.0;

		private static readonly double KROVAK_LAT = 59.757598843;
		private static readonly double KROVAK_LON = 24.833406824416667;
		private static readonly double KROVAK_NORTH =  0.0;
		private static readonly double KROVAK_EAST =  0.0;
		private static readonly double KROVAK_SCALE =  1.0;

		private static readonly double RDS_LAT =  52.15616055555555;
		private static readonly double RDS_LON =  5.3876388888888895;  //Dutch RD Stereographic
		private static readonly double RDS_NORTH =  463000.0;
		private static readonly double RDS_EAST =  155000.0;
		private static readonly double RDS_SCALE =  0.9999079;

		private static readonly double UKNG_LAT =  49.0;
		private static readonly double UKNG_LON =  -2.0;
		private static readonly double UKNG_NORTH =  -100000.0;
		private static readonly double UKNG_EAST =  400000.0;
		private static readonly double UKNG_SCALE =  0.9996012717;

		private static readonly double DNMRK_LAT =  0.0;
		/// <summary>
		/// Denmark has two default central longitudes, and the OriginLongitude getter picks one of
		/// them using DenmarkSystem.
		/// </summary>
		private static readonly double DNMRK_LON_JUTLAND_ZEELAND = 9.0;
		private static readonly double DNMRK_LON_BORNHOLM =  15.0;
		private static readonly double DNMRK_NORTH =  0.0;
		private static readonly double DNMRK_EAST =  500000.0;
		private static readonly double DNMRK_SCALE =  0.9996;

		private static readonly double HNGRY_LAT =  47.14439372222222;
		private static readonly double HNGRY_LON =  19.04857177777778;
		private static readonly double HNGRY_NORTH =  200000.0;
		private static readonly double HNGRY_EAST =  650000.0;
		private static readonly double HNGRY_SCALE =  0.99993;

		#endregion

		/// <summary>
		/// Gets a new instance of the "Null" zoneinfo (Identity transform)
		/// </summary>
		/// <value>The instance.</value>
		public static ZoneInfo NullZone
		{
			get
			{
				// Builds a fresh instance on every access, so a caller can change the result
				// without affecting other callers. IsNullZone also requires ZoneSystemId <= 0, and
				// this getter does not set ZoneSystemId.
				ZoneInfo zinfo = new ZoneInfo();
				zinfo.ZoneType = ZoneType.MercatorZone;

				zinfo.OriginScale = 1.0;
				zinfo.OriginLatitude = 0.0;
				zinfo.OriginLongitude = 0.0;
				zinfo.OriginEast = 0.0;
				zinfo.OriginNorth = 0.0;
				return zinfo;
			}
		}

		#region "Private Fields"

		/// <summary>
		/// A null field means "not set explicitly", which lets the getter fall back to the ZoneType
		/// default. Setting a property back to null restores that fallback.
		/// </summary>
		private double? originLatitude;
		private double? originLongitude;
		private double? originNorth;
		private double? originEast;
		private double? originScale;

		#endregion

		#region "Public Properties/Methods"

		#region "Calculated properties"

		/// <summary>
		/// Origin Type
		/// </summary>
		public ZoneOriginType OriginType { get; set; }

		/// <summary>
		/// Whether or not the Grid itself can be used to rectify the data.
		/// </summary>
		public bool CanRectify { get; set; }
		#endregion



		public ZoneAzimuthType AzimuthType { get; set; }

		public double? Azimuth { get; set; }

		public ZoneDenmarkSystem? DenmarkSystem { get; set; }

		/// <summary>
		/// Declared with new, so these hide the ZoneX members: code holding the object through a
		/// ZoneX reference reads the base property, not this defaulting logic.
		/// </summary>
		public new double? OriginLatitude
		{
			get
			{
				if (originLatitude != null)
				{
					return originLatitude;
				}

				// Zone types not listed here get no default and return null.
				switch (ZoneType)
				{
					case ZoneType.NewZealandMapGridZone:
						return NZMG_LAT;
					case ZoneType.KrovakZone:
						return KROVAK_LAT;
					case ZoneType.RDStereographicZone:
						return RDS_LAT;
					case ZoneType.UnitedKingdomNationalGridZone:
						return UKNG_LAT;
					case ZoneType.HungarianEOVZone:
						return HNGRY_LAT;
					case ZoneType.DenmarkZone:
						return DNMRK_LAT;

					default:
						break;
				}
				return null;
			}
			set
			{
				originLatitude = value;
			}
		}

		public new double? OriginLongitude
		{
			get
			{
				if (originLongitude != null)
				{
					return originLongitude;
				}

				switch (ZoneType)
				{
					case ZoneType.NewZealandMapGridZone:
						return NZMG_LON;
					case ZoneType.KrovakZone:
						return KROVAK_LON;
					case ZoneType.RDStereographicZone:
						return RDS_LON;
					case ZoneType.UnitedKingdomNationalGridZone:
						return UKNG_LON;
					case ZoneType.HungarianEOVZone:
						return HNGRY_LON;
					case ZoneType.DenmarkZone:
						// Any DenmarkSystem other than Bornholm, including null and Unknown,
						// yields the 9.0 longitude.
						return DenmarkSystem == ZoneDenmarkSystem.Bornholm
										? DNMRK_LON_BORNHOLM
										: DNMRK_LON_JUTLAND_ZEELAND;

					default:
						break;
				}
				return null;
			}
			set
			{
				originLongitude = value;
			}
		}

		public new double? OriginNorth
		{
			get
			{
				if (originNorth != null)
				{
					return originNorth;
				}

				switch (ZoneType)
				{
					case ZoneType.NewZealandMapGridZone:
						return NZMG_NORTH;
					case ZoneType.KrovakZone:
						return KROVAK_NORTH;
					case ZoneType.RDStereographicZone:
						return RDS_NORTH;
					case ZoneType.UnitedKingdomNationalGridZone:
						return UKNG_NORTH;
					case ZoneType.HungarianEOVZone:
						return HNGRY_NORTH;
					case ZoneType.DenmarkZone:
						return DNMRK_NORTH;
					// GridZone and SnakeGrid default only northing and easting to zero; they get
					// no latitude, longitude or scale default.
					case ZoneType.GridZone:
					case ZoneType.SnakeGrid:
						return 0;

					default:
						break;
				}
				return null;
			}
			set
			{
				originNorth = value;
			}
		}

		public new double? OriginEast
		{
			get
			{
				if (originEast != null)
				{
					return originEast;
				}

				switch (ZoneType)
				{
					case ZoneType.NewZealandMapGridZone:
						return NZMG_EAST;
					case ZoneType.KrovakZone:
						return KROVAK_EAST;
					case ZoneType.RDStereographicZone:
						return RDS_EAST;
					case ZoneType.UnitedKingdomNationalGridZone:
						return UKNG_EAST;
					case ZoneType.HungarianEOVZone:
						return HNGRY_EAST;
					case ZoneType.DenmarkZone:
						return DNMRK_EAST;
					case ZoneType.GridZone:
					case ZoneType.SnakeGrid:
						return 0;

					default:
						break;
				}
				return null;
			}
			set
			{
				originEast = value;
			}
		}

		public new double? OriginScale
		{
			get
			{
				if (originScale != null)
				{
					return originScale;
				}

				switch (ZoneType)
				{
					case ZoneType.NewZealandMapGridZone:
						return NZMG_SCALE;
					case ZoneType.KrovakZone:
						return KROVAK_SCALE;
					case ZoneType.RDStereographicZone:
						return RDS_SCALE;
					case ZoneType.UnitedKingdomNationalGridZone:
						return UKNG_SCALE;
					case ZoneType.HungarianEOVZone:
						return HNGRY_SCALE;
					case ZoneType.DenmarkZone:
						return DNMRK_SCALE;

					default:
						break;
				}
				return null;
			}
			set
			{
				originScale = value;
			}
		}

		/// <summary>
		/// Required only by the PlaneZone case of IsValid.
		/// </summary>
		public double? Rotation { get; set; }

		/// <summary>
		/// UnitedKingdomNationalGridZone is valid only when this and EastGridFileName are both
		/// non-empty.
		/// </summary>
		public string NorthGridFileName { get; set; }

		public string EastGridFileName { get; set; }

		public string GridFileName { get; set; }

		public string ShiftGridFileName { get; set; }

		public string SnakeGridFileName { get; set; }

		/// <summary>
		/// Together with SouthParallel, required by the AlbersEqualAreaConicZone and
		/// LambertConformalConic2Parallel cases of IsValid.
		/// </summary>
		public double? NorthParallel { get; set; }

		public double? SouthParallel { get; set; }

		/// <summary>
		/// Required by the KrovakZone case of IsValid, and it has no built-in default.
		/// </summary>
		public double? FerroConstant { get; set; }

		public bool IsSouthGrid { get; set; }
		public bool IsWestGrid { get; set; }
		public bool IsSouthAzimuth { get; set; }

		public ZoneHorizontalAdjustment HorizontalAdjustment { get; set; }
		public ZoneVerticalAdjustment VerticalAdjustment { get; set; }
		public ZoneLocalSiteParameters LocalSiteParameters { get; set; }
		public ZoneAzimuthPoints AzimuthPoints { get; set; }

		/// <summary>
		/// Extent of the Zone, both geographic and projected
		/// </summary>
		public Extents Extents { get; set; }


		#endregion

		#region "Utility Methods"

		/// <summary>
		/// Retuns true if this instance is a Null Zone with Identity Transformation
		/// </summary>
		public bool IsNullZone
		{
			get
			{
				// Reads through the defaulting getters, and a null counts as the identity value.
				// Example: a MercatorZone with ZoneSystemId 0 and no origins set returns true,
				// because the Mercator getters give null and ?? substitutes 0.0 or 1.0. The
				// comparisons are exact, so an origin of 1e-12 makes it false.
				return ZoneType == ZoneType.MercatorZone
					&& ZoneSystemId <= 0
					&& (OriginLatitude ?? 0.0) == 0.0
					&& (OriginLongitude ?? 0.0) == 0.0
					&& (OriginScale ?? 1.0) == 1.0
					&& (OriginNorth ?? 0.0) == 0.0
					&& (OriginEast ?? 0.0) == 0.0;
			}
		}

		/// <summary>
		/// Indicates if the ZoneInfo has all the values it needs
		/// or if it still needs additional values populated to do the coordinate system math
		/// </summary>
		public bool IsValid
		{
			get
			{
				switch (ZoneType)
				{
					case ZoneType.PlaneZone:

						// The null test must come separately from the MISSING_VALUE test, because
						// a lifted comparison of null with MISSING_VALUE is "not equal" and would
						// pass on its own. PlaneZone is the only case that also needs Rotation.
						return OriginLatitude != null
							&& OriginLatitude != MISSING_VALUE
							&& OriginLongitude != null
							&& OriginLongitude != MISSING_VALUE
							&& OriginNorth != null
							&& OriginNorth != MISSING_VALUE
							&& OriginEast != null
							&& OriginEast != MISSING_VALUE
							&& OriginScale != null
							&& OriginScale != MISSING_VALUE
							&& Rotation != null
							&& Rotation != MISSING_VALUE;

					// NewZealandMapGridZone, RDStereographicZone and HungarianEOVZone pass this
					// test with nothing set explicitly, since every getter here falls back to a
					// constant.
					case ZoneType.TransverseMercatorZone:
					case ZoneType.CassiniZone:
					case ZoneType.LambertConformalConic:
					case ZoneType.LambertConformalConic1Parallel:
					case ZoneType.MercatorZone:
					case ZoneType.NewZealandMapGridZone:
					case ZoneType.ObliqueConformalConicZone:
					case ZoneType.ObliqueStereographicZone:
					case ZoneType.DoubleStereographicZone:
					case ZoneType.RDStereographicZone:
					case ZoneType.HungarianEOVZone:
						return OriginLatitude != null
							&& OriginLatitude != MISSING_VALUE
							&& OriginLongitude != null
							&& OriginLongitude != MISSING_VALUE
							&& OriginNorth != null
							&& OriginNorth != MISSING_VALUE
							&& OriginEast != null
							&& OriginEast != MISSING_VALUE
							&& OriginScale != null
							&& OriginScale != MISSING_VALUE;

					// The two-parallel cases check both parallels and do not need OriginScale.
					case ZoneType.AlbersEqualAreaConicZone:
					case ZoneType.LambertConformalConic2Parallel:
						return OriginLatitude != null
							&& OriginLatitude != MISSING_VALUE
							&& OriginLongitude != null
							&& OriginLongitude != MISSING_VALUE
							&& OriginNorth != null
							&& OriginNorth != MISSING_VALUE
							&& OriginEast != null
							&& OriginEast != MISSING_VALUE
							&& NorthParallel != null
							&& NorthParallel != MISSING_VALUE
							&& SouthParallel != null
							&& SouthParallel != MISSING_VALUE;

					// Needs a known AzimuthType as well as an Azimuth value.
					case ZoneType.ObliqueMercatorAzimuthZone:
						return OriginLatitude != null
							&& OriginLatitude != MISSING_VALUE
							&& OriginLongitude != null
							&& OriginLongitude != MISSING_VALUE
							&& OriginNorth != null
							&& OriginNorth != MISSING_VALUE
							&& OriginEast != null
							&& OriginEast != MISSING_VALUE
							&& OriginScale != null
							&& OriginScale != MISSING_VALUE
							&& AzimuthType != ZoneAzimuthType.AzimuthUnknown
							&& Azimuth != null
							&& Azimuth != MISSING_VALUE;

					// A KrovakZone using only defaults stays invalid until FerroConstant is set.
					case ZoneType.KrovakZone:
						return OriginLatitude != null
							&& OriginLatitude != MISSING_VALUE
							&& OriginLongitude != null
							&& OriginLongitude != MISSING_VALUE
							&& OriginNorth != null
							&& OriginNorth != MISSING_VALUE
							&& OriginEast != null
							&& OriginEast != MISSING_VALUE
							&& OriginScale != null
							&& OriginScale != MISSING_VALUE
							&& FerroConstant != null
							&& FerroConstant != MISSING_VALUE;
					// A null DenmarkSystem also passes this test, since a lifted comparison of
					// null with Unknown yields not-equal.
					case ZoneType.DenmarkZone:
						return OriginLatitude != null
							&& OriginLatitude != MISSING_VALUE
							&& OriginLongitude != null
							&& OriginLongitude != MISSING_VALUE
							&& OriginNorth != null
							&& OriginNorth != MISSING_VALUE
							&& OriginEast != null
							&& OriginEast != MISSING_VALUE
							&& OriginScale != null
							&& OriginScale != MISSING_VALUE
							&& DenmarkSystem != ZoneDenmarkSystem.Unknown;
					// Grid-based zones need only their file name; the origin properties are not
					// checked.
					case ZoneType.GridZone:
						return !String.IsNullOrEmpty(GridFileName);

					case ZoneType.SnakeGrid:
						return !String.IsNullOrEmpty(SnakeGridFileName);

					case ZoneType.UnitedKingdomNationalGridZone:
						return OriginLatitude != null
							&& OriginLatitude != MISSING_VALUE
							&& OriginLongitude != null
							&& OriginLongitude != MISSING_VALUE
							&& OriginNorth != null
							&& OriginNorth != MISSING_VALUE
							&& OriginEast != null
							&& OriginEast != MISSING_VALUE
							&& OriginScale != null
							&& OriginScale != MISSING_VALUE
							&& !String.IsNullOrEmpty(NorthGridFileName)
							&& !String.IsNullOrEmpty(EastGridFileName);

					// Any ZoneType not listed above counts as valid.
					default:
						return true;
				}
			}
		}

		#endregion


		/// <summary>
		/// Copies through the getters, so defaults become explicit values in the copy. Example:
		/// cloning an RDStereographicZone whose scale was never set stores 0.9999079 in the clone,
		/// and changing the clone's ZoneType later keeps that value. Nested objects are copied with
		/// their own Clone, and a null stays null.
		/// </summary>
		public override object Clone()
		{
			return new ZoneInfo
			{
				ZoneSystemId  = ZoneSystemId,
				ZoneType = ZoneType,
				ZoneName = ZoneName,
				ZoneGroupName = ZoneGroupName,
				Extents = (Extents)Extents?.Clone(),

				DefaultDatumSystemId = DefaultDatumSystemId,
				DefaultGeoidSystemId = DefaultGeoidSystemId,

				OriginType = OriginType,
				CanRectify = CanRectify,
				AzimuthType = AzimuthType,
				Azimuth = Azimuth,
				DenmarkSystem = DenmarkSystem,
				OriginLatitude = OriginLatitude,
				OriginLongitude = OriginLongitude,
				OriginNorth = OriginNorth,
				OriginEast = OriginEast,
				Rotation = Rotation,
				OriginScale = OriginScale,
				NorthGridFileName = NorthGridFileName,
				EastGridFileName = EastGridFileName,
				GridFileName = GridFileName,
				ShiftGridFileName = ShiftGridFileName,
				SnakeGridFileName = SnakeGridFileName,
				NorthParallel = NorthParallel,
				SouthParallel = SouthParallel,
				FerroConstant = FerroConstant,
				IsSouthAzimuth = IsSouthAzimuth,
				IsSouthGrid = IsSouthGrid,
				IsWestGrid = IsWestGrid,

				HorizontalAdjustment = (ZoneHorizontalAdjustment)HorizontalAdjustment?.Clone(),
				VerticalAdjustment = (ZoneVerticalAdjustment)VerticalAdjustment?.Clone(),
				LocalSiteParameters = (ZoneLocalSiteParameters)LocalSiteParameters?.Clone(),
				AzimuthPoints = (ZoneAzimuthPoints)AzimuthPoints?.Clone()

			};
		}
		/// <summary>
		/// Compares getter values, so an explicit value equal to the default matches one left to
		/// default. Doubles go through ApproxEqual. File names are compared without directory or
		/// extension and ignoring case, so "C:\a\grid.GSB" equals "grid.gsb".
		/// </summary>
		public override bool Equals(object obj)
		{
			var info = obj as ZoneInfo;
			return info != null &&
				   base.Equals(obj) &&
				   OriginType == info.OriginType &&
				   CanRectify == info.CanRectify &&
				   AzimuthType == info.AzimuthType &&
				   DoubleExtensions.ApproxEqual(Azimuth,info.Azimuth) &&
				   EqualityComparer<ZoneDenmarkSystem?>.Default.Equals(DenmarkSystem, info.DenmarkSystem) &&
				   DoubleExtensions.ApproxEqual(OriginLatitude,info.OriginLatitude) &&
				   DoubleExtensions.ApproxEqual(OriginLongitude,info.OriginLongitude) &&
				   DoubleExtensions.ApproxEqual(OriginNorth,info.OriginNorth) &&
				   DoubleExtensions.ApproxEqual(OriginEast,info.OriginEast) &&
				   DoubleExtensions.ApproxEqual(Rotation,info.Rotation) &&
				   String.Equals(Path.GetFileNameWithoutExtension(NorthGridFileName),
					   Path.GetFileNameWithoutExtension(info.NorthGridFileName), StringComparison.InvariantCultureIgnoreCase) &&
				   String.Equals(Path.GetFileNameWithoutExtension(EastGridFileName),
					   Path.GetFileNameWithoutExtension(info.EastGridFileName), StringComparison.InvariantCultureIgnoreCase) &&
				   String.Equals(Path.GetFileNameWithoutExtension(GridFileName),
					   Path.GetFileNameWithoutExtension(info.GridFileName), StringComparison.InvariantCultureIgnoreCase) &&
				   String.Equals(Path.GetFileNameWithoutExtension(ShiftGridFileName),
					   Path.GetFileNameWithoutExtension(info.ShiftGridFileName), StringComparison.InvariantCultureIgnoreCase) &&
				   String.Equals(Path.GetFileNameWithoutExtension(SnakeGridFileName),
					   Path.GetFileNameWithoutExtension( info.SnakeGridFileName), StringComparison.InvariantCultureIgnoreCase) &&
				   DoubleExtensions.ApproxEqual(OriginScale,info.OriginScale) &&
				   DoubleExtensions.ApproxEqual(NorthParallel,info.NorthParallel) &&
				   DoubleExtensions.ApproxEqual(SouthParallel,info.SouthParallel) &&
				   DoubleExtensions.ApproxEqual(FerroConstant,info.FerroConstant) &&
				   IsSouthGrid == info.IsSouthGrid &&
				   IsWestGrid == info.IsWestGrid &&
				   IsSouthAzimuth == info.IsSouthAzimuth &&
				   EqualityComparer<ZoneHorizontalAdjustment>.Default.Equals(HorizontalAdjustment, info.HorizontalAdjustment) &&
				   EqualityComparer<ZoneVerticalAdjustment>.Default.Equals(VerticalAdjustment, info.VerticalAdjustment) &&
				   EqualityComparer<ZoneLocalSiteParameters>.Default.Equals(LocalSiteParameters, info.LocalSiteParameters) &&
				   EqualityComparer<ZoneAzimuthPoints>.Default.Equals(AzimuthPoints, info.AzimuthPoints) &&
				   EqualityComparer<Extents>.Default.Equals(Extents, info.Extents);
		}

		/// <summary>
		/// Nullable doubles add only HasValue to the hash, not their value. Because Equals compares
		/// them approximately, two nearly equal values must still give the same hash, and hashing
		/// the exact value could not ensure that. File names are normalised the same way as in
		/// Equals, with null mapped to empty.
		/// </summary>
		public override int GetHashCode()
		{
			var hashCode = 740005231;
			hashCode = hashCode * -1521134295 + base.GetHashCode();
			hashCode = hashCode * -1521134295 + OriginType.GetHashCode();
			hashCode = hashCode * -1521134295 + CanRectify.GetHashCode();
			hashCode = hashCode * -1521134295 + AzimuthType.GetHashCode();
			hashCode = hashCode * -1521134295 + Azimuth.HasValue.GetHashCode();
			hashCode = hashCode * -1521134295 + EqualityComparer<ZoneDenmarkSystem?>.Default.GetHashCode(DenmarkSystem);
			hashCode = hashCode * -1521134295 + OriginLatitude.HasValue.GetHashCode();
			hashCode = hashCode * -1521134295 + OriginLongitude.HasValue.GetHashCode();
			hashCode = hashCode * -1521134295 + OriginNorth.HasValue.GetHashCode();
			hashCode = hashCode * -1521134295 + OriginEast.HasValue.GetHashCode();
			hashCode = hashCode * -1521134295 + Rotation.HasValue.GetHashCode();
			hashCode = hashCode * -1521134295 + StringComparer.InvariantCultureIgnoreCase.GetHashCode(Path.GetFileNameWithoutExtension(NorthGridFileName) ?? String.Empty);
			hashCode = hashCode * -1521134295 + StringComparer.InvariantCultureIgnoreCase.GetHashCode(Path.GetFileNameWithoutExtension(EastGridFileName) ?? String.Empty);
			hashCode = hashCode * -1521134295 + StringComparer.InvariantCultureIgnoreCase.GetHashCode(Path.GetFileNameWithoutExtension(GridFileName) ?? String.Empty);
			hashCode = hashCode * -1521134295 + StringComparer.InvariantCultureIgnoreCase.GetHashCode(Path.GetFileNameWithoutExtension(ShiftGridFileName) ?? String.Empty);
			hashCode = hashCode * -1521134295 + StringComparer.InvariantCultureIgnoreCase.GetHashCode(Path.GetFileNameWithoutExtension(SnakeGridFileName) ?? String.Empty);
			hashCode = hashCode * -1521134295 + OriginScale.HasValue.GetHashCode();
			hashCode = hashCode * -1521134295 + NorthParallel.HasValue.GetHashCode();
			hashCode = hashCode * -1521134295 + SouthParallel.HasValue.GetHashCode();
			hashCode = hashCode * -1521134295 + FerroConstant.HasValue.GetHashCode();
			hashCode = hashCode * -1521134295 + IsSouthGrid.GetHashCode();
			hashCode = hashCode * -1521134295 + IsWestGrid.GetHashCode();
			hashCode = hashCode * -1521134295 + IsSouthAzimuth.GetHashCode();
			hashCode = hashCode * -1521134295 + EqualityComparer<ZoneHorizontalAdjustment>.Default.GetHashCode(HorizontalAdjustment);
			hashCode = hashCode * -1521134295 + EqualityComparer<ZoneVerticalAdjustment>.Default.GetHashCode(VerticalAdjustment);
			hashCode = hashCode * -1521134295 + EqualityComparer<ZoneLocalSiteParameters>.Default.GetHashCode(LocalSiteParameters);
			hashCode = hashCode * -1521134295 + EqualityComparer<ZoneAzimuthPoints>.Default.GetHashCode(AzimuthPoints);
			hashCode = hashCode * -1521134295 +  EqualityComparer<Extents>.Default.GetHashCode(Extents);
			return hashCode;
		}

		/// <summary>
		/// Adds nothing to the base text; ZoneInfo-specific fields do not appear in the output.
		/// </summary>
		public override string ToString()
		{
			return base.ToString();
		}

		/// <summary>
		/// The result is in kilometres, since HaversineDistance uses a radius of 6371.0088. A zone
		/// with no origin latitude or longitude returns double.MaxValue, which ranks it farthest
		/// when zones are compared by proximity. The getters apply here, so built-in origins count
		/// as present.
		/// </summary>
		public double ProximityToOrigin(LLH point)
		{
			if(!(OriginLatitude.HasValue && OriginLongitude.HasValue)) return double.MaxValue;
			var origin = new LLH {Latitude = OriginLatitude.Value, Longitude = OriginLongitude.Value};
			return HaversineDistance(origin, point);
		}

		/// <summary>
		/// Example: from (0,0) to (0,1), hav of 0.017453 rad is about 0.0000761, its square root is
		/// about 0.0087265, and 2 × 6371.0088 × asin of that gives about 111.19 km.
		/// </summary>
		private double HaversineDistance(LLH pt1, LLH pt2)
		{
			var R = 6371.0088;
			var lat1 = ToRadians(pt1.Latitude);
			var lat2 = ToRadians(pt2.Latitude);
			var lon1 = ToRadians(pt1.Longitude);
			var lon2 = ToRadians(pt2.Longitude);
			// (1 - cos θ) / 2 equals sin²(θ/2), the haversine.
			Func<double, double> hav = theta => ((1 - Math.Cos(theta)) / 2);

			// Math.Min clamps the sum to 1, so rounding on near-antipodal points cannot push Asin
			// out of its domain and return NaN.
			return 2 * R * Math.Asin(Math.Sqrt(Math.Min(1, hav(lat2 - lat1) + (Math.Cos(lat1) * Math.Cos(lat2) * hav(lon2 - lon1)))));
		}

		/// <summary>
		/// Converts degrees to radians; for example, 180 becomes π.
		/// </summary>
		private double ToRadians(double x)
		{
			return (x * Math.PI) / 180;
		}
	}
}
