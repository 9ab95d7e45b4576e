/*
 * Tests the job screens: a review view model downloading a job's files from a LocalService, the
 * units page reading display settings, and a job list item's filter with a column sorter. Job
 * builds list items from a service-style response, and each screen test resolves its view models
 * from a fresh ProgramServices whose project is created locally first.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Xml.XPath;
using Newtonsoft.Json.Linq;
using Seltevel.Common.JobService.Response;
using Seltevel.Jobs;
using Seltevel.Jobs.JobXMLSchema;
using Seltevel.Utils;
using Xunit;

namespace Seltevel.Tests
{
    public class JobScreenTests
    {
        /// <summary>
        /// Builds a list item whose response carries the name as the last part of the job id, the
        /// author as creator, and the status and folder as attributes, which is where the screens
        /// read them.
        /// </summary>
        private static JobListItem Job(string name, string author, string folder = "", string status = "NEW")
        {
            var response = new JobItemResponse
            {
                JobId = "trn:jobs:connect-todo-survey-job:" + name,
                Name = name,
                CreatedBy = new JobAPIPersonResponse { Name = author },
                Attributes = new Dictionary<string, object> { ["status"] = status, ["jobFolderLocation"] = folder },
            };
            return new JobListItem(new JobUIItem(response), response);
        }

        [Fact]
        public async Task TheJobReviewDownloadsAJobsPackageIntoItsFolder()
        {
            // Declared before the service is built because the answer function reads
            // service.BaseUrl; that read happens only when a request arrives, after the
            // assignment.
            LocalService service = null;
            // The attachments call lists the job file and a photo, the details call lists one
            // linked file, and every other path answers "content of" plus the file name, so each
            // saved file shows which URL was fetched.
            using (service = new LocalService(r =>
                r.Path.EndsWith("/attachments") ? (200, "[{\"attachmentId\":\"a1\",\"fileName\":\"Piers.jxl\",\"downloadUrl\":\"" + service.BaseUrl + "/files/Piers.jxl\"},"
                                                      + "{\"attachmentId\":\"a2\",\"fileName\":\"photo.jpg\",\"downloadUrl\":\"" + service.BaseUrl + "/files/photo.jpg\"}]")
                : r.Path.EndsWith("/files/details") ? (200, "[{\"attachmentId\":\"d1\",\"fileName\":\"design.ttm\",\"downloadUrl\":\"" + service.BaseUrl + "/files/design.ttm\"}]")
                : (200, "content of " + Path.GetFileName(r.Path))))
            using (var program = new ProgramServices())
            using (var folder = new TestFolder())
            {
                program.State.CurrentProjectPath = program.Connect.CreateLocalProject(program.State, "Bridge");
                var review = program.Resolve<JobReviewViewModel>();
                review.JobItem = Job("Piers", "Pat", "Bridges");
                // Linking one file by id makes the review ask the details endpoint for it, as the
                // last assert checks.
                review.JobItem.JobItemResponseState.Attributes[SettingsData.LinkedFilesTag] = new JArray("trn:file:d1");

                await review.DoDownload(folder.Path);

                // The job file lands in the job's folder attribute, the other attachment in a
                // "Piers Files" folder beside it, and the linked file at the download root.
                Assert.Equal("content of Piers.jxl", File.ReadAllText(Path.Combine(folder.Path, "Bridges", "Piers.jxl")));
                Assert.Equal("content of photo.jpg", File.ReadAllText(Path.Combine(folder.Path, "Bridges", "Piers Files", "photo.jpg")));
                Assert.Equal("content of design.ttm", File.ReadAllText(Path.Combine(folder.Path, "design.ttm")));
                Assert.Contains(service.Requests, r => r.Path.EndsWith("/files/details") && r.Body.Contains("trn:file:d1"));
            }
        }

        [Fact]
        public void TheUnitsPageShowsAJobsMixedUnitsWithoutChangingThem()
        {
            using (var program = new ProgramServices())
            {
                // DisplaySettings comes from a fresh template; its height units stay metres while
                // its distance units are switched to US survey feet.
                var display = JobXmlTests.DefaultTemplate().XPathSelectElement("JOBFile/Environment/DisplaySettings");
                display.SetSetting("DistanceUnits", distUnitsType.USSurveyFeet);
                var units = program.Resolve<JobUnitsViewModel>();

                // Assigning the element is what loads the page; the asserts check that the page
                // reports mixed units and leaves the height setting as it was.
                units.DisplaySettingsElement = display;

                Assert.Equal(distUnitsType.Metres, display.GetSetting<distUnitsType>("HeightUnits"));
                Assert.Equal(UnitSystem.eMixed, units.SelectedUnitSystem.Key);
            }
        }

        [Fact]
        public void TheJobListFindsJobsByNameAuthorOrAssigneeAndSortsAColumnUpDownAndBack()
        {
            var piers = Job("Piers", "Pat Surveyor");
            var deck = Job("Deck", "Alex");

            // Matching ignores case: a lower-case fragment of the author finds one job, and "DEC"
            // then finds the other by its name.
            piers.UpdateVisibility("pat", true);
            deck.UpdateVisibility("pat", true);
            Assert.True(piers.Visible);
            Assert.False(deck.Visible);
            deck.UpdateVisibility("DEC", true);
            Assert.True(deck.Visible);
            // An empty filter with false hides the item again.
            deck.UpdateVisibility("", false);
            Assert.False(deck.Visible);

            var sorter = new SortingColumnDescriptor<JobListItem>("Job", item => item.Summary);
            // Each call steps the order from none to ascending, then to descending, then back to
            // none (null).
            sorter.AssignSortOrder();
            Assert.True(sorter.IsSortingByAscending);
            sorter.AssignSortOrder();
            Assert.False(sorter.IsSortingByAscending);
            sorter.AssignSortOrder();
            Assert.Null(sorter.IsSortingByAscending);
        }
    }
}
