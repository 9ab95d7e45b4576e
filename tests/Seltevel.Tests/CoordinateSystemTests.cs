using System;
using System.Threading.Tasks;
using System.Xml.XPath;
using Brimeto.Coordinates.Model;
using Fusion;
using Seltevel.CoordinateSystemUI;
using Seltevel.Jobs;
using Xunit;

namespace Seltevel.Tests
{
    public class CoordinateSystemTests
    {
        private static ZoneInfo Zone59 => new ZoneInfo
        {
            ZoneSystemId = 59, ZoneName = "Zone 59 South", ZoneGroupName = "UTM", ZoneType = ZoneType.TransverseMercatorZone,
            OriginLatitude = 0, OriginLongitude = 171 * Math.PI / 180, OriginNorth = 10000000, OriginEast = 500000, OriginScale = 0.9996
        };

        private static MolodenskyDatumInfo Nzgd => new MolodenskyDatumInfo
        {
            DatumSystemId = 12, DatumName = "NZGD2000", DatumType = DatumType.Molodensky, EllipseA = 6378137, EllipseInverseFlat = 298.257222101,
            TranslationX = 1, TranslationY = 2, TranslationZ = 3
        };

        [Fact]
        public async Task APickedZoneAndDatumAreSavedAndTheJobPageWritesThemIntoTheJob()
        {
            using (var program = new ProgramServices())
            {
                var picker = program.Resolve<CoordinateSystemViewModel>();
                var window = new ScriptedHost.Window();
                picker.Window = window;
                picker.Host = new ScriptedHost(program.Host);
                picker.Zones = new[] { Zone59 };
                picker.Datums = new DatumX[] { Nzgd };
                picker.Geoids = new GeoidX[0];
                picker.SelectedZone = Zone59;
                picker.SelectedDatum = Nzgd;

                await picker.Save();
                var definition = (CoordinateSystemDefinition)window.Result;

                var jobPage = program.Resolve<JobCoordinateSystemViewModel>();
                var host = new ScriptedHost(program.Host);
                host.Dialogs["Seltevel.CoordinateSystemView"] = jxl => definition;
                jobPage.Host = host;
                jobPage.EnvironmentElement = JobXmlTests.DefaultTemplate().XPathSelectElement("JOBFile/Environment");
                jobPage.DefineCoordinateSystem(null);

                var system = jobPage.EnvironmentElement.Element("CoordinateSystem");
                Assert.Equal("UTM", system.Element("SystemName").Value);
                Assert.Equal("Zone 59 South", system.Element("ZoneName").Value);
                Assert.Equal("NZGD2000", system.Element("DatumName").Value);
                Assert.Equal("TransverseMercator", system.XPathSelectElement("Projection/Type").Value);
                Assert.Equal("0.9996", system.XPathSelectElement("Projection/Scale").Value);
            }
        }

        [Fact]
        public void ReversingADatumTurnsItsTranslationsRound()
        {
            using (var program = new ProgramServices())
            {
                var picker = program.Resolve<CoordinateSystemViewModel>();
                picker.DatumInfo = Nzgd;
                var localToWgs84 = picker.DirectionIsLocalToWGS84;
                var translationX = picker.TranslationX.To(LengthUnit.Metre);
                var translationZ = picker.MolodenskyDatumInfo.TranslationZ;

                picker.ReverseDatumDirection();

                Assert.Equal(DatumType.Molodensky, picker.DatumType.Key);
                Assert.Equal(-translationX, picker.TranslationX.To(LengthUnit.Metre), 9);
                Assert.Equal(-translationZ, picker.MolodenskyDatumInfo.TranslationZ, 9);
                Assert.NotEqual(localToWgs84, picker.DirectionIsLocalToWGS84);
            }
        }

        [Fact]
        public void ThePickerRefusesValuesOutOfTheirRange()
        {
            using (var program = new ProgramServices())
            {
                var picker = program.Resolve<CoordinateSystemViewModel>();
                picker.ZoneInfo = Zone59;

                Assert.Throws<ArgumentException>(() => picker.ZoneLocalSiteParametersLocationLatitude = Angle.From(91, AngleUnit.Degrees));
                Assert.Throws<ArgumentException>(() => picker.ZoneOriginScale = -1);
                Assert.Throws<ArgumentException>(() => picker.ZoneVerticalAdjustmentSlopeNorthPpm = "steep");
                picker.ZoneOriginScale = 0.9999;
                Assert.Equal(0.9999, picker.ZoneInfo.OriginScale);
            }
        }
    }
}
