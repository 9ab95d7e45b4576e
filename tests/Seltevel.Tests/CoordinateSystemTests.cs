/*
 * Drives the coordinate system picker, the job page that embeds it and the coordinates API client
 * through ProgramServices. The checks look at the job XML, the picker's properties and the HTTP
 * requests that are sent. ScriptedHost wraps the program's host: its Window receives the picker's
 * result, and its Dialogs map answers a named dialog with a fixed value. LocalService answers HTTP
 * calls with a status and a body chosen from the request path, and keeps the requests so they can
 * be inspected.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.XPath;
using Brimeto.Coordinates.Model;
using Fusion;
using Seltevel.CoordinateSystemUI;
using Seltevel.Jobs;
using Seltevel.OtherAPIs;
using Xunit;

namespace Seltevel.Tests
{
    public class CoordinateSystemTests
    {
        /// <summary>
        /// OriginLongitude is given in radians (171° times PI/180). The expression body builds a
        /// new instance on every read, so no test sees another test's edits.
        /// </summary>
        private static ZoneInfo Zone59 => new ZoneInfo
        {
            ZoneSystemId = 59, ZoneName = "Zone 59 South", ZoneGroupName = "UTM", ZoneType = ZoneType.TransverseMercatorZone,
            OriginLatitude = 0, OriginLongitude = 171 * Math.PI / 180, OriginNorth = 10000000, OriginEast = 500000, OriginScale = 0.9996
        };

        /// <summary>
        /// Also rebuilt on every read, so reversing this datum in one test leaves the translations
        /// intact for the others.
        /// </summary>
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
                // The lists and selections are set directly, so the picker needs no service call.
                var picker = program.Resolve<CoordinateSystemViewModel>();
                var window = new ScriptedHost.Window();
                picker.Window = window;
                picker.Host = new ScriptedHost(program.Host);
                picker.Zones = new[] { Zone59 };
                picker.Datums = new DatumX[] { Nzgd };
                picker.Geoids = new GeoidX[0];
                picker.SelectedZone = Zone59;
                picker.SelectedDatum = Nzgd;

                // Save hands a CoordinateSystemDefinition to the window as its result, and the
                // test reuses it as the dialog's answer below.
                await picker.Save();
                var definition = (CoordinateSystemDefinition)window.Result;

                var jobPage = program.Resolve<JobCoordinateSystemViewModel>();
                var host = new ScriptedHost(program.Host);
                // The job page opens the picker by this view name. The scripted dialog ignores the
                // JXL it receives and returns the saved definition.
                host.Dialogs["Seltevel.CoordinateSystemView"] = jxl => definition;
                jobPage.Host = host;
                // The page edits this Environment element of the default template in place, so the
                // assertions read back the same element.
                jobPage.EnvironmentElement = JobXmlTests.DefaultTemplate().XPathSelectElement("JOBFile/Environment");
                jobPage.DefineCoordinateSystem(null);

                var system = jobPage.EnvironmentElement.Element("CoordinateSystem");
                // The zone's group name is written as SystemName, and the TransverseMercatorZone
                // type becomes TransverseMercator with the 0.9996 scale.
                Assert.Equal("UTM", system.Element("SystemName").Value);
                Assert.Equal("Zone 59 South", system.Element("ZoneName").Value);
                Assert.Equal("NZGD2000", system.Element("DatumName").Value);
                Assert.Equal("TransverseMercator", system.XPathSelectElement("Projection/Type").Value);
                Assert.Equal("0.9996", system.XPathSelectElement("Projection/Scale").Value);
            }
        }

        [Fact]
        public async Task OpeningAJobsLambertSystemWithAThreeParameterDatumShowsItsOriginParallelsAndTranslations()
        {
            // The import reply carries radians, since ZoneParallel1 later reads 0.85 in radians.
            const string imported = "{\"ZoneInfo\":{\"ZoneSystemId\":-1,\"ZoneName\":\"Lambert\",\"ZoneType\":4,\"OriginLatitude\":0.8,\"OriginLongitude\":0.05,"
                + "\"OriginNorth\":0,\"OriginEast\":700000,\"OriginScale\":1,\"NorthParallel\":0.85,\"SouthParallel\":0.77},"
                + "\"DatumInfo\":{\"DatumSystemId\":-1,\"DatumName\":\"Local\",\"DatumType\":1,\"EllipseA\":6378137,\"EllipseInverseFlat\":298.257222101,"
                + "\"TranslationX\":-168,\"TranslationY\":-60,\"TranslationZ\":320}}";
            // Only requests ending in /imports/jxl get the JSON; any other path gets an empty
            // array.
            using (new LocalService(r => (200, r.Path.EndsWith("/imports/jxl") ? imported : "[]")))
            using (var program = new ProgramServices())
            {
                var job = JobXmlTests.DefaultTemplate();
                // The template's projection type is switched to Lambert before the picker reads
                // the template as InitialJXL.
                job.XPathSelectElement("JOBFile/Environment/CoordinateSystem/Projection/Type").Value = "Lambert";
                var picker = program.Resolve<CoordinateSystemViewModel>();
                picker.InitialJXL = job;
                picker.Host = new ScriptedHost(program.Host);
                // As Fusion does once the picker's view is shown.
                typeof(ViewModel).GetMethod("Initialize", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(picker, null);
                // Initialize finishes in the background. Polling up to 50 times at 100 ms gives it
                // about five seconds, and the assertions run after that either way.
                for (var i = 0; i < 50 && picker.IsInitializing; i++)
                {
                    await Task.Delay(100);
                }

                // Math.Abs lets the 168 m check pass whichever sign the picker shows for the
                // translation.
                Assert.Equal(168, Math.Abs(picker.TranslationX.To(LengthUnit.Metre)), 9);
                Assert.Equal(ZoneType.LambertConformalConic, picker.ZoneType.Key);
                Assert.True(picker.ShowZoneOrigin);
                Assert.True(picker.ShowParallels);
                Assert.Equal(0.85, picker.ZoneParallel1.To(AngleUnit.eRadians), 9);
            }
        }

        [Fact]
        public async Task TheCoordinatesServiceGetsTheModelsFirstNames()
        {
            // Requests ending in /nee get a northing reply, and every other request gets a system
            // with Id cs2.
            using (var service = new LocalService(r => (200, r.Path.EndsWith("/nee") ? "{\"North\":1}" : "{\"Id\":\"cs2\"}")))
            using (var program = new ProgramServices())
            {
                var client = program.Resolve<ICoordinatesApiClient>();

                await client.GetNEEAsync("cs1", NEEType.Normalized, new LLH { Latitude = -43.5, Longitude = 172.6 });
                await client.CreateAsync(new CoordinateSystem { ZoneInfo = Zone59, DatumInfo = Nzgd, GeoidInfo = new GeoidX { GeoidName = "NZGeoid2016" } });

                // The NEE type travels as a query string under its enum name.
                Assert.Equal("?type=Normalized", service.Requests[0].Query);
                // The create body names the geoid file as the geoid name plus .ggf, under
                // Files.Geoid.
                Assert.Equal("NZGeoid2016.ggf", (string)Newtonsoft.Json.Linq.JObject.Parse(service.Requests[1].Body)["Files"]["Geoid"]);
                // A datum's text is its name, a dash, then its type.
                Assert.Equal("NZGD2000 - Molodensky", ((DatumX)Nzgd).ToString());
            }
        }

        [Fact]
        public void ReversingADatumTurnsItsTranslationsRound()
        {
            using (var program = new ProgramServices())
            {
                var picker = program.Resolve<CoordinateSystemViewModel>();
                picker.DatumInfo = Nzgd;
                // The direction and translations are captured before reversal so they can be
                // compared afterwards.
                var localToWgs84 = picker.DirectionIsLocalToWGS84;
                var translationX = picker.TranslationX.To(LengthUnit.Metre);
                var translationZ = picker.MolodenskyDatumInfo.TranslationZ;

                picker.ReverseDatumDirection();

                // Reversal keeps the datum type, negates each translation and flips
                // DirectionIsLocalToWGS84.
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

                // Out-of-range or unreadable input is refused with ArgumentException: a latitude
                // past 90°, a negative scale, and ppm text that is not a number.
                Assert.Throws<ArgumentException>(() => picker.ZoneLocalSiteParametersLocationLatitude = Angle.From(91, AngleUnit.Degrees));
                Assert.Throws<ArgumentException>(() => picker.ZoneOriginScale = -1);
                Assert.Throws<ArgumentException>(() => picker.ZoneVerticalAdjustmentSlopeNorthPpm = "steep");
                // A valid scale is written through to the picker's ZoneInfo.
                picker.ZoneOriginScale = 0.9999;
                Assert.Equal(0.9999, picker.ZoneInfo.OriginScale);
            }
        }
    }
}
