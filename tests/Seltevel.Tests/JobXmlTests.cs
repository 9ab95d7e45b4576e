/*
 * Reads the job template built into the program and checks the typed setting helpers on its XML.
 * One test checks the values the job screens expect to read; the other checks that SetSetting
 * writes enum, number and null values that GetSetting reads back.
 */
using System.Xml.Linq;
using System.Xml.XPath;
using Seltevel.Jobs.JobXMLSchema;
using Seltevel.Utils;
using Xunit;

namespace Seltevel.Tests
{
    public class JobXmlTests
    {
        /// <summary>
        /// Loads a new copy on each call, so a test that changes it leaves other tests' templates
        /// untouched.
        /// </summary>
        public static XDocument DefaultTemplate()
        {
            // The resource comes from the assembly holding SettingsData, and the name must match
            // its embedded name exactly.
            using (var stream = typeof(SettingsData).Assembly.GetManifestResourceStream("Seltevel.Jobs.DefaultTemplate.jxl"))
            {
                return XDocument.Load(stream);
            }
        }

        [Fact]
        public void TheDefaultTemplateGivesTheJobSettingsTheScreensRead()
        {
            var environment = DefaultTemplate().XPathSelectElement("JOBFile/Environment");
            var display = environment.Element("DisplaySettings");

            Assert.Equal(distUnitsType.Metres, display.GetSetting<distUnitsType>("DistanceUnits"));
            Assert.Equal(angleUnitsType.DecimalDegrees, display.GetSetting<angleUnitsType>("AngleUnits"));
            Assert.Equal(angleDPs.Item4, display.GetSetting<angleDPs>("AngleDisplayDPs"));
            Assert.Equal(coordOrderType.NorthEastElevation, display.GetSetting<coordOrderType>("CoordinateOrder"));
            // Paths with slashes reach elements nested below Environment.
            Assert.Equal(datumType.ThreeParameter, environment.GetSetting<datumType>("CoordinateSystem/Datum/Type"));
            Assert.Equal(projectionType.ScaleOnly, environment.GetSetting<projectionType>("CoordinateSystem/Projection/Type"));
            Assert.Equal(localSiteType.Grid, environment.GetSetting<localSiteType>("CoordinateSystem/LocalSite/Type"));
        }

        [Fact]
        public void ASettingWrittenByItsEnumReadsBackAndNullRemovesIt()
        {
            var display = DefaultTemplate().XPathSelectElement("JOBFile/Environment/DisplaySettings");

            display.SetSetting("DistanceUnits", distUnitsType.USSurveyFeet);
            // The enum member is written as its XML text, so it reads back as "10+00.0" and not as
            // the member name.
            display.SetSetting("StationingFormat", stationingFormatType.Item100001);
            // Writing a nested path with a number gives text that the untyped GetSetting returns
            // as "2.5".
            display.SetSetting("Extra/Depth", 2.5);

            Assert.Equal(distUnitsType.USSurveyFeet, display.GetSetting<distUnitsType>("DistanceUnits"));
            Assert.Equal("10+00.0", display.GetSetting("StationingFormat"));
            Assert.Equal("2.5", display.GetSetting("Extra/Depth"));
            // Null removes the setting, so reading it gives null rather than an empty string.
            display.SetSetting("Extra/Depth", null);
            Assert.Null(display.GetSetting("Extra/Depth"));
        }
    }
}
