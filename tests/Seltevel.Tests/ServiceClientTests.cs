/*
 * Exercises the HTTP clients that ProgramServices resolves, each against a LocalService. The
 * service answers every request through a lambda that returns a status code and a body. It records
 * each request's method, path, query, headers and body in call order. The tests cover the job
 * service client's list, sync and update calls, and a pipelines options round trip. They also
 * check the error raised when a project marked deleted gets a 404, a job export fetched through a
 * link in the export answer, and stylesheet listing with a geo-IP lookup. The last test covers the
 * coordinates client's zone list and scale factor.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Brimeto.Coordinates.Model;
using Brimeto.Connect.Data;
using FenraLor.Pipelines.API;
using Seltevel.Common;
using Seltevel.Common.JobService;
using Seltevel.OtherAPIs;
using Seltevel.ProjectSetup.Pipelines;
using Seltevel.ProjectsFeature;
using Xunit;

namespace Seltevel.Tests
{
    public class ServiceClientTests
    {
        [Fact]
        public async Task TheJobServiceClientListsSyncsAndUpdatesAJob()
        {
            // Only the job list is a GET; the sync and the update both get the second answer,
            // which carries the new name and ETag e2.
            using (var service = new LocalService(r => r.Method == "GET"
                ? (200, "{\"items\":[{\"jobId\":\"trn:jobs:connect-todo-survey-job:t1\",\"name\":\"Job 1\",\"eTag\":\"e1\"}]}")
                : (200, "{\"jobId\":\"trn:jobs:connect-todo-survey-job:t1\",\"name\":\"Job 1b\",\"eTag\":\"e2\"}")))
            using (var program = new ProgramServices())
            {
                var client = program.Resolve<IJobServiceClient>();
                // The project TRN is built from the id and the region, as the list path below
                // shows: trn:connect:projects:europe:p1.
                var project = client.GetProjectTrnId("p1", "europe");

                var job = (await client.GetJobsList(project)).Single();
                await client.SyncSingleJob(client.GetJobTrnId("t1"), project);
                // The ETag from the list goes out as the If-Match header on the PUT.
                var updated = await client.UpdateJob(job.JobId, project, job.ETag, new { name = "Job 1b" });

                Assert.Equal("Job 1", job.Name);
                Assert.Equal("t1", client.GetTodoFromJobTrnId(job.JobId));
                Assert.Equal("e2", updated.ETag);
                // Requests are recorded in call order: list, then sync, then update.
                var list = service.Requests[0];
                Assert.Equal("/jobs/projects/trn:connect:projects:europe:p1/jobs", list.Path);
                Assert.Equal("?pageSize=10000", list.Query);
                Assert.Equal("Bearer token", list.Headers["Authorization"]);
                Assert.Equal("Seltevel", list.Headers["Brimeto-FieldSystems-ClientName"]);
                Assert.Equal("/jobs/projects/trn:connect:projects:europe:p1/jobs/_sync/trn:jobs:connect-todo-survey-job:t1", service.Requests[1].Path);
                Assert.Equal("PUT", service.Requests[2].Method);
                Assert.Equal("e1", service.Requests[2].Headers["If-Match"]);
                Assert.Contains("Job 1b", service.Requests[2].Body);
            }
        }
    
        [Fact]
        public async Task ThePipelinesClientSavesAndReadsOptionsWithoutTheScreensExtras()
        {
            // The responder keeps the body of the last PUT and returns it for every call, so
            // GetOptions reads back exactly what SaveOptions sent.
            string saved = "{}";
            using (var service = new LocalService(r =>
            {
                if (r.Method == "PUT")
                {
                    saved = r.Body;
                }
                return (200, saved);
            }))
            using (var program = new ProgramServices())
            {
                // A local project is made current before the client is resolved, as in the
                // deleted-project test below.
                program.State.CurrentProjectPath = program.Connect.CreateLocalProject(program.State, "Pipes");
                var client = program.Resolve<IPipelinesServiceClient>();
                // MillManifestPath belongs only to the extended options. A column header ending in
                // |Hold marks that column as a hold column.
                var tallying = new TallyingOptionsX(new TallyingOptions { UniqueIdColumn = "Joint", ColumnHeaders = new[] { "Joint", "Length|Hold" } }) { MillManifestPath = @"C:\mill.csv" };

                await client.SaveOptions(7, new Options { TallyingOptions = tallying });
                var read = await client.GetOptions(7);

                Assert.EndsWith("/pipelines/7/options", service.Requests[0].Path);
                // The extended fields are not sent, so the saved JSON has no MillManifestPath.
                Assert.DoesNotContain("MillManifestPath", service.Requests[0].Body);
                Assert.Equal("Joint", read.TallyingOptions.UniqueIdColumn);
                // The hold marker is stripped from the name when the hold columns are read back.
                Assert.Equal(new[] { "Length" }, read.TallyingOptions.GetHoldColumns());
            }
        }

        [Fact]
        public async Task AFailedAnswerForADeletedProjectSaysTheProjectIsDeleted()
        {
            // Every request gets a 404.
            using (new LocalService(r => (404, "{}")))
            using (var program = new ProgramServices())
            {
                program.State.CurrentProjectPath = program.Connect.CreateLocalProject(program.State, "Gone");
                var client = program.Resolve<IPipelinesServiceClient>();
                // While the project is still active, the failure comes through as a plain
                // HttpRequestException.
                await Assert.ThrowsAnyAsync<HttpRequestException>(() => client.GetOptions(7));

                // Marking the project deleted in its local storage changes how the same 404 is
                // reported.
                using (var storage = new Storage(program.State.CurrentProjectPath))
                {
                    storage.SetProjectState(ProjectState.DELETED);
                }
                // The 404 is now reported as ProjectDeletedException, and the exception itself
                // reports the deleted state.
                var error = await Assert.ThrowsAsync<ProjectDeletedException>(() => client.GetOptions(7));
                Assert.True(error.isProjectDeleted());
            }
        }

        [Fact]
        public async Task TheJobConverterExportsAJobToJobXmlThroughItsDownloadLink()
        {
            // Declared first so the responder lambda can read service.BaseUrl when a request
            // arrives, which is after the assignment.
            LocalService service = null;
            // The exports answer links the job.jxl rel back to this same service, and every other
            // path returns the file text.
            using (service = new LocalService(r => r.Path.EndsWith("/exports")
                ? (200, "{\"Links\":[{\"Rel\":\"job.jxl\",\"HRef\":\"" + service.BaseUrl + "/files/job.jxl\"}]}")
                : (200, "<JOBFile />")))
            using (var program = new ProgramServices())
            using (var folder = new TestFolder())
            {
                var id = Guid.NewGuid();
                var output = Path.Combine(folder.Path, "job.jxl");

                // Export returns true here after two requests: first to the exports path for the
                // id, then to the linked file.
                Assert.True(await program.Resolve<IRemoteJobConverterClient>().Export(id, output));

                Assert.Equal($"/jobconverter/jobconverter/{id}/exports", service.Requests[0].Path);
                // The linked file's body is written as-is to the output path.
                Assert.Equal("<JOBFile />", File.ReadAllText(output));
            }
        }

        [Fact]
        public async Task TheStylesheetStoreGroupsStylesheetsBySectionAndTheGeoIpServiceGivesTheLocation()
        {
            // The listing holds three stylesheets and one readme, and any .xsl download gets a
            // 404.
            using (new LocalService(r => r.Path.EndsWith("/geoip")
                ? (200, "{\"geoip\":{\"Country_code\":\"NZ\",\"City\":\"Christchurch\",\"Latitude\":-43.5}}")
                : r.Path.EndsWith(".xsl") ? (404, "")
                : (200, "Stylesheets/Reports/Stakeout.xsl\nStylesheets/Reports/Survey.xsl\nStylesheets/Pipelines/Tally.xsl\nStylesheets/readme.txt")))
            using (var program = new ProgramServices())
            using (var folder = new TestFolder())
            {
                var sections = await program.Resolve<IDriveViewerClient>().GetReportStyleSheetsWithSections();
                var location = await program.Resolve<IGeoIPClient>().GetAmbientLocation();

                // Stylesheets are grouped by the folder under Stylesheets and named by file name.
                // readme.txt is left out, so there are two sections.
                Assert.Equal(new[] { "Stakeout.xsl", "Survey.xsl" }, sections["Reports"].Select(s => s.Name));
                Assert.Single(sections["Pipelines"]);
                Assert.Equal(2, sections.Count);
                Assert.Equal("NZ", location.Country_code);
                Assert.Equal(-43.5, location.Latitude);
                // A 404 on download throws HttpRequestException.
                await Assert.ThrowsAsync<HttpRequestException>(() => program.Resolve<IDriveViewerClient>().DownloadFileAsync("Stylesheets/Reports/Survey.xsl", Path.Combine(folder.Path, "Survey.xsl")));
            }
        }

        [Fact]
        public async Task TheCoordinatesClientReadsZonesAndAScaleFactor()
        {
            // Any path ending in /zones gets the zone list; all other paths get the scale factor.
            using (var service = new LocalService(r => r.Path.EndsWith("/zones")
                ? (200, "[{\"ZoneSystemId\":5,\"ZoneName\":\"Zone 59\",\"ZoneGroupName\":\"UTM\"}]")
                : (200, "{\"scaleFactor\":0.9996}")))
            using (var program = new ProgramServices())
            {
                var client = program.Resolve<ICoordinatesApiClient>();

                var zones = await client.ListZonesAsync();
                // The second listing makes no request of its own: only two requests reach the
                // service, the first zone list and the scale factor.
                await client.ListZonesAsync();
                var scale = await client.GetScaleFactorAsync("cs1", new LLH { Latitude = -43.5, Longitude = 172.6, Height = 20 });

                Assert.Equal("Zone 59", zones.Single().ZoneName);
                Assert.Equal(0.9996, scale);
                Assert.Equal(2, service.Requests.Count);
                Assert.Equal("/coordinates/coordinatesystems/cs1/scalefactor", service.Requests[1].Path);
                // The position goes in the request body, so the longitude appears there.
                Assert.Contains("172.6", service.Requests[1].Body);
            }
        }
    }
}
