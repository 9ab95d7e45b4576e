/*
 * Unit tests for Seltevel.Common helpers: extension lookups in Config, the Validator checks,
 * reading and writing XML settings by slash-separated path, the licence-limit wrapper and the
 * analytics facade. Units supplies enum values whose XML names differ from their identifiers, and
 * LimitListener captures what the host publishes when a licence limit is reached. Tests that touch
 * the disk work in a TestFolder that is disposed at the end. The analytics test replaces the
 * facade's static container and sets it back to null in finally.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using System.Xml.Serialization;
using Autofac;
using Brimeto.Connect.Client;
using Fusion;
using Fusion.Services;
using Newtonsoft.Json.Linq;
using Seltevel.Common;
using Seltevel.Common.Analytics;
using Seltevel.Utils;
using TDCAFAnalytics;
using Xunit;

namespace Seltevel.Tests
{
    public class CommonTests
    {
        /// <summary>
        /// The XmlEnum names contain spaces, so the setting tests can tell whether GetSetting and
        /// SetSetting use the XML name ("US survey feet") or the identifier.
        /// </summary>
        public enum Units
        {
            [XmlEnum("Metres")] Metres,
            [XmlEnum("US survey feet")] USSurveyFeet
        }

        /// <summary>
        /// Added to the host with AddPublisher. The licence test expects the host to call
        /// License_LimitReached with the limit type. Reached keeps the last type reported and stays
        /// null until the first call.
        /// </summary>
        public class LimitListener
        {
            public LicenseLimitType? Reached { get; private set; }

            [PublishedMethod]
            public void License_LimitReached(LicenseLimitType limitType) => Reached = limitType;
        }

        /// <summary>
        /// The test expects extension matching to ignore case (".FXL", ".TIF"). An image maps to
        /// its world-file extensions, while a DXF maps to none yet still counts as a map extension.
        /// </summary>
        [Fact]
        public void SystemFilesAndMapFilePairsFollowTheirExtensions()
        {
            Assert.True(Config.IsSystemFile(".FXL"));
            Assert.True(Config.IsSystemFile(".ggf"));
            Assert.False(Config.IsSystemFile(".csv"));

            Assert.Equal(new[] { ".tfw", ".wld" }, Config.GetPairmapReferenceExtensions(".TIF"));
            Assert.Equal(new[] { ".jgw", ".wld" }, Config.GetPairmapReferenceExtensions(".jpg"));
            Assert.Empty(Config.GetPairmapReferenceExtensions(".dxf"));
            Assert.Contains(".dxf", Config.AllMapExtensions);
            Assert.DoesNotContain(".dxf", Config.AllMapExtensionsExceptDxf);
        }

        /// <summary>
        /// The empty string passes, and backslashes separate folder levels. A question mark, a
        /// colon, a ".." segment or a trailing dot each makes the name fail.
        /// </summary>
        [Fact]
        public void JobPathNamesRefuseReservedCharactersAndDotNames()
        {
            Assert.True(Validator.JobPathName(string.Empty, CultureInfo.InvariantCulture));
            Assert.True(Validator.JobPathName(@"Roads\Stage 2", CultureInfo.InvariantCulture));
            Assert.False(Validator.JobPathName(@"Roads\St?ge", CultureInfo.InvariantCulture));
            Assert.False(Validator.JobPathName("a:b", CultureInfo.InvariantCulture));
            Assert.False(Validator.JobPathName(@"Roads\..", CultureInfo.InvariantCulture));
            Assert.False(Validator.JobPathName("Trailing.", CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Addresses may be separated by semicolons or commas, with or without spaces. One bad
        /// address fails the whole list, and a list of only whitespace fails as well.
        /// </summary>
        [Fact]
        public void EmailListsNeedEveryAddressValid()
        {
            Assert.True(Validator.Emails("ann@example.com; bob@example.org,carl@example.net", CultureInfo.InvariantCulture));
            Assert.False(Validator.Emails("ann@example.com; not-an-address", CultureInfo.InvariantCulture));
            Assert.False(Validator.Emails("  ", CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Both null and a folder that does not exist are expected to give false rather than throw.
        /// </summary>
        [Fact]
        public void FolderWritePermissionNeedsAnExistingWritableFolder()
        {
            using (var folder = new TestFolder())
            {
                Assert.True(Validator.CheckFolderWritePermission(folder.Path));
                Assert.False(Validator.CheckFolderWritePermission(Path.Combine(folder.Path, "missing")));
                Assert.False(Validator.CheckFolderWritePermission(null));
            }
        }

        [Fact]
        public void JobSettingsAreReadAndWrittenByPathWithTheirXmlEnumNames()
        {
            var element = XElement.Parse("<Environment><DisplaySettings><DistanceUnits>US survey feet</DistanceUnits></DisplaySettings></Environment>");

            Assert.Equal("US survey feet", element.GetSetting("DisplaySettings/DistanceUnits"));
            Assert.Equal(Units.USSurveyFeet, element.GetSetting<Units>("DisplaySettings/DistanceUnits"));
            // A missing element gives null for the string form. The typed form gives default(T)
            // instead, which is Metres here because it is the first enum value.
            Assert.Null(element.GetSetting("DisplaySettings/AngleUnits"));
            Assert.Equal(default(Units), element.GetSetting<Units>("Missing/Path"));

            var options = new System.Collections.Generic.Dictionary<Units, string> { { Units.Metres, "Metres" }, { Units.USSurveyFeet, "US feet" } };
            // The dictionary overload returns the entry for the enum value read from the path. Its
            // Value is therefore the dictionary's text ("US feet"), not the XML text.
            Assert.Equal("US feet", element.GetSetting(options, "DisplaySettings/DistanceUnits").Value);

            // An enum is written under its XML name. Missing elements along the path are created,
            // as Projection is here, and writing null makes the next read give null.
            element.SetSetting("DisplaySettings/DistanceUnits", Units.Metres);
            element.SetSetting("Projection/Distances", "GridDistance");
            Assert.Equal("Metres", element.Element("DisplaySettings").Element("DistanceUnits").Value);
            Assert.Equal("GridDistance", element.GetSetting("Projection/Distances"));
            element.SetSetting("Projection/Distances", null);
            Assert.Null(element.GetSetting("Projection/Distances"));
        }

        /// <summary>
        /// RunAction awaits the action. A service error with code "UNAUTHORIZED_LICENSE" is
        /// swallowed and published with the given limit type, whereas any other code is rethrown
        /// and publishes nothing, so Reached stays FileAttachment.
        /// </summary>
        [Fact]
        public async Task ALicenceRefusalIsReportedAndOtherFailuresAreNot()
        {
            using (var folder = new TestFolder())
            {
                var host = new Host(folder.Path, null);
                var listener = new LimitListener();
                host.AddPublisher(listener);

                await LicenseCheckedTask.RunAction(host, LicenseLimitType.SyncProject, () => Task.FromResult(0));
                Assert.Null(listener.Reached);

                await LicenseCheckedTask.RunAction(host, LicenseLimitType.FileAttachment,
                    () => throw new InvalidServiceOperationException("UNAUTHORIZED_LICENSE", "Upgrade"));
                Assert.Equal(LicenseLimitType.FileAttachment, listener.Reached);

                await Assert.ThrowsAsync<InvalidServiceOperationException>(() => LicenseCheckedTask.RunAction(host, LicenseLimitType.SyncProject,
                    () => throw new InvalidServiceOperationException("NOT_FOUND", "Gone")));
                Assert.Equal(LicenseLimitType.FileAttachment, listener.Reached);
            }
        }

        /// <summary>
        /// The AnalyticsContext used here appends each event as one JSON line to a file in the temp
        /// folder. AddEventAsync runs on a separate task, so the test polls up to 50 times at 100
        /// ms, about five seconds in all, for the file to appear.
        /// </summary>
        [Fact]
        public async Task AnalyticsEventsReachTheContextWithTheirProperties()
        {
            var cache = new FileCache(true);
            var builder = new ContainerBuilder();
            builder.RegisterInstance(new AnalyticsContext(cache, null, null, 240));
            // The facade resolves its context from this static container. The finally block clears
            // the container and deletes the file, so neither outlives the test.
            AnalyticsFacade.Container = builder.Build();
            try
            {
                AnalyticsFacade.SendProjectCreateEvent(1234, "europe");
                for (var i = 0; i < 50 && !File.Exists(cache.FilePath); i++)
                {
                    await Task.Delay(100);
                }

                // Single() makes the test fail if the facade wrote more or fewer than one event.
                var sent = JObject.Parse(File.ReadAllLines(cache.FilePath).Single());
                Assert.Equal("CREATE", (string)sent["EventName"]);
                Assert.Equal("PROJECT", (string)sent["GroupName"]);
                Assert.Equal(1234, (double)sent["AdditionalProperties"]["time generated(ms)"]);
                Assert.Equal("europe", (string)sent["AdditionalProperties"]["regional pod"]);
            }
            finally
            {
                AnalyticsFacade.Container = null;
                File.Delete(cache.FilePath);
            }
        }
    }
}
