/*
 * Tests the coordinate model types on their own, building every value inline with no host or
 * service. The cases cover extents containment and area, and the fields each projection or datum
 * needs to be valid. They also cover origin defaults of fixed projections, datum cloning, reversal
 * and equality, and turning a projected system into a geographic one.
 */
using Brimeto.Coordinates.Model;
using Xunit;

namespace Seltevel.Tests
{
    public class CoordinatesModelTests
    {
        [Fact]
        public void ExtentsAcrossTheDatelineHoldPointsOnBothSides()
        {
            // MinLon above MaxLon marks extents that wrap across 180°, so 175 and -175 fall inside
            // and 0 falls outside. The last point at -20 fails on latitude alone.
            var extents = new Extents { MinLat = -50, MaxLat = -30, MinLon = 170, MaxLon = -170 };

            Assert.True(extents.PointIsInside(new LLH { Latitude = -40, Longitude = 175 }));
            Assert.True(extents.PointIsInside(new LLH { Latitude = -40, Longitude = -175 }));
            Assert.False(extents.PointIsInside(new LLH { Latitude = -40, Longitude = 0 }));
            Assert.False(extents.PointIsInside(new LLH { Latitude = -20, Longitude = 175 }));
        }

        [Fact]
        public void ExtentsAreaIsAboutTheKilometresSquaredAndNeverZero()
        {
            // one degree of latitude by one of longitude at the equator is about 111 km by 111 km
            var extents = new Extents { MinLat = 0, MaxLat = 1, MinLon = 0, MaxLon = 1 };
            // One degree each way is about 111.3 km by 111.3 km, or close to 12,390 km², which
            // this range allows.
            Assert.InRange(extents.ApproximateArea(), 12300, 12400);

            var point = new Extents { MinLat = 10, MaxLat = 10, MinLon = 20, MaxLon = 20 };
            // Extents with no size report double.MaxValue instead of 0.
            Assert.Equal(double.MaxValue, point.ApproximateArea());
        }

        [Fact]
        public void ZoneIsValidOnlyWithWhatItsProjectionNeeds()
        {
            var zone = new ZoneInfo { ZoneType = ZoneType.TransverseMercatorZone, OriginLatitude = 0, OriginLongitude = 177, OriginNorth = 0, OriginEast = 500000 };
            // A transverse Mercator zone stays invalid until it has an origin scale.
            Assert.False(zone.IsValid);
            zone.OriginScale = 0.9996;
            Assert.True(zone.IsValid);

            var lambert = new ZoneInfo { ZoneType = ZoneType.LambertConformalConic2Parallel, OriginLatitude = 40, OriginLongitude = -100, OriginNorth = 0, OriginEast = 0, NorthParallel = 45 };
            // A two-parallel Lambert zone needs both parallels before it is valid.
            Assert.False(lambert.IsValid);
            lambert.SouthParallel = 35;
            Assert.True(lambert.IsValid);

            // A grid zone with nothing set is invalid.
            Assert.False(new ZoneInfo { ZoneType = ZoneType.GridZone }.IsValid);
        }

        [Fact]
        public void FixedProjectionsTakeTheirOriginDefaultsUntilSet()
        {
            var nzmg = new ZoneInfo { ZoneType = ZoneType.NewZealandMapGridZone };
            // The New Zealand map grid zone reports an origin of -41, 173 while none is set, and a
            // value that is set replaces the default.
            Assert.Equal(-41, nzmg.OriginLatitude);
            Assert.Equal(173, nzmg.OriginLongitude);
            Assert.True(nzmg.IsValid);

            nzmg.OriginLatitude = -40;
            Assert.Equal(-40, nzmg.OriginLatitude);

            // Transverse Mercator has no such default, so its unset latitude stays null.
            Assert.Null(new ZoneInfo { ZoneType = ZoneType.TransverseMercatorZone }.OriginLatitude);
        }

        [Fact]
        public void DatumValidityCloneAndEquality()
        {
            var datum = new SevenParameterDatumInfo { DatumName = "Local", EllipseA = 6378137, EllipseInverseFlat = 298.257223563, RotationX = 1e-6, RotationY = 0, RotationZ = 0, TranslationX = 100, TranslationY = -50, TranslationZ = 10, Scale = 1.000002 };
            Assert.True(datum.IsValid);

            var clone = (SevenParameterDatumInfo)datum.Clone();
            // The clone is equal by value but is a separate object.
            Assert.Equal(datum, clone);
            Assert.NotSame(datum, clone);

            // ReverseDirection negates the translations and flips DirectionIsLocalToWGS84 from its
            // default of false. Reversing twice restores equality with the original.
            clone.ReverseDirection();
            Assert.NotEqual(datum, clone);
            Assert.Equal(-100, clone.TranslationX);
            Assert.True(clone.DirectionIsLocalToWGS84);
            clone.ReverseDirection();
            Assert.Equal(datum, clone);

            datum.TranslationY = -9.99e+27;
            // The test expects this translation value to make the datum invalid.
            Assert.False(datum.IsValid);
            // Datums of different kinds are unequal even when every value is unset.
            Assert.NotEqual<DatumInfo>(new MolodenskyDatumInfo(), new SevenParameterDatumInfo());

            var grid = new GridDatumInfo { EllipseA = 6378137, EllipseInverseFlat = 298.257223563, LatitudeShiftGridFileName = "nad.las" };
            // A grid datum needs both shift file names to be valid.
            Assert.False(grid.IsValid);
            grid.LongitudeShiftGridFileName = "nad.los";
            Assert.True(grid.IsValid);
            // For these names, equality ignores case, and nad counts as equal to nad.los, so
            // extensions are not compared.
            Assert.Equal(grid, new GridDatumInfo { EllipseA = 6378137, EllipseInverseFlat = 298.257223563, LatitudeShiftGridFileName = "NAD.LAS", LongitudeShiftGridFileName = "nad" });
            grid.m_bSupports2DCorrections = true;
            // Clone also copies the 2D corrections flag.
            Assert.True(((GridDatumInfo)grid.Clone()).m_bSupports2DCorrections);
        }

        [Fact]
        public void GeographicSystemHasNoProjectionOrGeoid()
        {
            var system = new CoordinateSystem
            {
                DatumInfo = MolodenskyDatumInfo.Wgs84Molodensky,
                ZoneInfo = new ZoneInfo { ZoneType = ZoneType.TransverseMercatorZone, ZoneSystemId = 7, OriginLatitude = 0, OriginLongitude = 3, OriginNorth = 0, OriginEast = 500000, OriginScale = 0.9996 },
                GeoidInfo = new GeoidX { GeoidName = "EGM96" },
                PlaneUnitToMetersMultiplier = 0.3048, PlaneUnitName = "International foot"
            };
            // A complete zone makes the system projected, and a geoid makes it orthometric.
            Assert.False(system.IsGeographicSystem);
            Assert.True(system.IsOrthometric);

            // AsGeographicSystem returns a new system with a null zone and no geoid. It keeps the
            // datum and plane unit and leaves the original unchanged.
            var geographic = system.AsGeographicSystem();
            Assert.True(geographic.IsGeographicSystem);
            Assert.False(geographic.IsOrthometric);
            Assert.True(geographic.ZoneInfo.IsNullZone);
            Assert.Equal(system.DatumInfo, geographic.DatumInfo);
            Assert.Equal(0.3048, geographic.PlaneUnitToMetersMultiplier);
            Assert.Equal("International foot", geographic.PlaneUnitName);
            Assert.False(system.IsGeographicSystem);

            // Clearing the zone's scale is enough for the original system to count as geographic.
            system.ZoneInfo.OriginScale = null;
            Assert.True(system.IsGeographicSystem);
        }
    }
}
