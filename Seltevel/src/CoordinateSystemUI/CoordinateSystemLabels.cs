/*
 * Supplies the display text for each value of several coordinate-system and job enumerations, with
 * one dictionary per enumeration. Each property getter builds and returns a new dictionary on
 * every read. A caller can therefore change the dictionary it holds without affecting later reads,
 * but every read also allocates. Indexer lookups throw KeyNotFoundException for any enum value
 * left out of a table, so a value added to an enumeration needs an entry here before it can be
 * shown. StandardSystemItem.DatumType reads its text from DatumTypes.
 */
using Seltevel.Jobs.JobXMLSchema;
using System;
using Brimeto.Coordinates.Model;

namespace Seltevel.CoordinateSystemUI
{
    /// <summary>
    /// Holds no fields or cached state; each table exists only inside its getter below.
    /// </summary>
    public static class CoordinateSystemLabels
    {
        #region Projection Types
        /// <summary>
        /// Labels for 23 projection kinds; ZoneType.Site is shown as "Local site" rather than by
        /// its member name.
        /// </summary>
        public static System.Collections.Generic.Dictionary<ZoneType, string> ProjectionTypes
        {
            get
            {
                // The collection initializer adds each pair with Add, so listing the same key
                // twice still compiles but throws ArgumentException the first time this property
                // is read.
                return new System.Collections.Generic.Dictionary<ZoneType, string>() {
                    { ZoneType.NoProjection, "No projection" },
                    { ZoneType.Plane, "Plane" },
                    { ZoneType.Mercator, "Mercator" },
                    { ZoneType.TransverseMercator, "Transverse Mercator" },
                    { ZoneType.LambertConformalConic, "Lambert Conformal Conic" },
                    { ZoneType.LambertConformalConic1Parallel, "Lambert Conformal Conic 1 Parallel" },
                    { ZoneType.LambertConformalConic2Parallel, "Lambert Conformal Conic 2 Parallel" },
                    { ZoneType.ObliqueMercatorAngle, "Oblique Mercator Angle" },
                    { ZoneType.ObliqueConformalCylindrical, "Oblique Conformal Cylindrical" },
                    { ZoneType.ObliqueStereographic, "Oblique Stereographic" },
                    { ZoneType.PolarStereographicZone, "Polar Stereographic" },
                    { ZoneType.RDStereographic, "R.D. Stereographic" },
                    { ZoneType.AlbersEqualAreaConic, "Albers Equal Area Conic" },
                    { ZoneType.CassiniSoldner, "Cassini-Soldner" },
                    { ZoneType.Krovak, "Krovak" },
                    { ZoneType.NewZealandMapGrid, "New Zealand Map Grid" },
                    { ZoneType.UnitedKingdomNationalGrid, "United Kingdom National Grid" },
                    { ZoneType.Denmark, "Denmark" },
                    { ZoneType.HungarianEOV, "Hungarian EOV" },
                    { ZoneType.StereographicDouble, "Stereographic Double" },
                    { ZoneType.ProjectionGrid, "Projection grid" },
                    { ZoneType.SnakeGrid, "Snake grid" },
                    { ZoneType.Site, "Local site" },
                };
            }
        }
        #endregion
        #region Datum Types
        /// <summary>
        /// StandardSystemItem.DatumType indexes this table with all six of these keys, so removing
        /// or changing one makes that property throw when it meets that datum type.
        /// </summary>
        public static System.Collections.Generic.Dictionary<DatumType, string> DatumTypes
        {
            get
            {
                return new System.Collections.Generic.Dictionary<DatumType, string>() {
                    { DatumType.None, "No datum" },
                    { DatumType.SevenParameter, "Seven parameter" },
                    { DatumType.ThreeParameter, "Three parameter" },
                    { DatumType.Grid, "Datum grid" },
                    { DatumType.RTCM, "Broadcast RTCM" },
                    { DatumType.WGS1984, "WGS 1984" },
                };
            }
        }
        #endregion
        #region Azimuth Types
        /// <summary>
        /// Only two azimuth values have labels; looking up any other ZoneAzimuthType value throws.
        /// </summary>
        public static System.Collections.Generic.Dictionary<ZoneAzimuthType, string> AzimuthTypes
        {
            get
            {
                return new System.Collections.Generic.Dictionary<ZoneAzimuthType, string>() {
                    { ZoneAzimuthType.GridAzimuth, "Grid azimuth" },
                    { ZoneAzimuthType.GeodeticAzimuth, "Geodetic azimuth" },
                };
            }
        }
        #endregion
        #region Origin Types
        /// <summary>
        /// Two entries; looking up any other ZoneOriginType value throws.
        /// </summary>
        public static System.Collections.Generic.Dictionary<ZoneOriginType, string> OriginTypes
        {
            get
            {
                return new System.Collections.Generic.Dictionary<ZoneOriginType, string>() {
                    { ZoneOriginType.Equator, "Equator" },
                    { ZoneOriginType.CenterOfProjection, "Center of projection" },
                };
            }
        }
        #endregion
        #region Horizontal Adjustment Types
        /// <summary>
        /// Keyed by the job schema's horizAdjType; PlaneAdjustment is shown as "Plane", the same
        /// text ProjectionTypes uses for ZoneType.Plane, so the two cannot be told apart by text
        /// alone.
        /// </summary>
        public static System.Collections.Generic.Dictionary<horizAdjType, string> HorizontalAdjustmentTypes
        {
            get
            {
                return new System.Collections.Generic.Dictionary<horizAdjType, string>() {
                    { horizAdjType.NoAdjustment, "No adjustment" },
                    { horizAdjType.PlaneAdjustment, "Plane" },
                };
            }
        }
        #endregion
        #region Vertical Adjustment Types
        /// <summary>
        /// Six entries; the last two combine a geoid model with a constant or an inclined-plane
        /// adjustment, with a slash between the two parts.
        /// </summary>
        public static System.Collections.Generic.Dictionary<VerticalAdjustmentType, string> VerticalAdjustmentTypes
        {
            get
            {
                return new System.Collections.Generic.Dictionary<VerticalAdjustmentType, string>() {
                    { VerticalAdjustmentType.NoAdjustment, "No adjustment" },
                    { VerticalAdjustmentType.ConstantAdjustment, "Constant adjustment" },
                    { VerticalAdjustmentType.InclinedPlane, "Inclined plane" },
                    { VerticalAdjustmentType.GeoidModel, "Geoid model" },
                    { VerticalAdjustmentType.GeoidConstant, "Geoid/Constant" },
                    { VerticalAdjustmentType.GeoidInclinedPlane, "Geoid/Inclined plane" },
                };
            }
        }
        #endregion
        #region Jobs Local Site Types
        /// <summary>
        /// Keyed by the job schema's localSiteType; the two ground variants differ only in the
        /// bracketed note on where the scale factor comes from.
        /// </summary>
        public static System.Collections.Generic.Dictionary<localSiteType, string> LocalSiteTypes
        {
            get
            {
                return new System.Collections.Generic.Dictionary<localSiteType, string>() {
                    { localSiteType.Grid, "Grid" },
                    { localSiteType.KeyedInGroundScaleFactor, "Ground (keyed in scale factor)" },
                    { localSiteType.CalculatedGroundScaleFactor, "Ground (calculated scale factor)" }
                };
            }
        }
        #endregion
    }
}
