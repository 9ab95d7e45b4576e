/*
 * Tests creating pipelines and tallies through CreatePipelineViewModel, and fetching a report
 * through the pipelines client. A scripted window captures what Create hands back, and files on
 * disk or in the project's Storage are checked afterwards. The report test points the client at a
 * LocalService.
 */
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Brimeto.Connect.Data;
using FenraLor.Pipelines.API;
using Seltevel.OtherAPIs;
using Seltevel.Pipelines;
using Seltevel.ProjectSetup.Pipelines;
using Xunit;

namespace Seltevel.Tests
{
    public class PipelineTests
    {
        /// <summary>
        /// A tally file with a header row and two joints; the first column is the id column.
        /// </summary>
        private const string Tally = "Joint,Length,Heat\nJ1,12.2,H7\nJ2,11.9,H7\n";

        [Fact]
        public async Task ANewPipelineTakesItsNameColumnsAndJointsFromItsTallyFileAndRefusesATakenName()
        {
            using (var program = new ProgramServices())
            using (var folder = new TestFolder())
            {
                program.State.CurrentProjectPath = program.Connect.CreateLocalProject(program.State, "Pipes");
                var create = program.Resolve<CreatePipelineViewModel>();
                var window = new ScriptedHost.Window();
                create.Window = window;
                create.ExistingPipelineNames = new[] { "Mainline" };

                // Choosing a tally file named Mainline.csv proposes "Mainline" as the name; that
                // name is in ExistingPipelineNames, so CanCreate is false.
                create.TallyFileViewParam.RaiseFileChanged(folder.File("Mainline.csv", Tally));
                Assert.Equal("Mainline", create.Name);
                Assert.False(create.CanCreate);
                create.Name = "Lateral";
                // After the rename, Create leaves a TallyingOptionsX in the window's Result.
                await create.Create(null);

                var options = (TallyingOptionsX)window.Result;
                // The tally file name follows the pipeline's name, not the chosen file's.
                Assert.Equal("Lateral.csv", options.InitialTallyFileName);
                Assert.Equal(new[] { "Joint", "Length", "Heat" }, options.ColumnHeaders);
                // The first header is taken as the unique id column, and each data row's first
                // field is its joint id.
                Assert.Equal("Joint", options.UniqueIdColumn);
                Assert.Equal(new[] { "J1", "J2" }, options.TallyFileContent.Select(j => j.TallyFields[0]));
            }
        }

        [Fact]
        public async Task ANewTallyGoesIntoThePipelinesTallyInbox()
        {
            using (var program = new ProgramServices())
            using (var folder = new TestFolder())
            {
                program.State.CurrentProjectPath = program.Connect.CreateLocalProject(program.State, "Pipes");
                // The project is pushed to the Connect service before the tally is added; the test
                // then expects the stored tally to have an identifier.
                await new Seltevel.ProjectsFeature.ConnectAPI.ProjectSynchronizer(new Seltevel.Common.TraceLogger(), program.State, program.Connect.Client)
                    .PushProjectAsync(program.Host, program.State.CurrentProjectPath, System.Threading.CancellationToken.None);
                var create = program.Resolve<CreatePipelineViewModel>();
                var window = new ScriptedHost.Window();
                create.Window = window;
                create.Host = program.Host;
                // With IsAddNewTally and an existing pipeline, Create adds a tally to that
                // pipeline and hands back the same overview.
                create.IsAddNewTally = true;
                create.PipelineOverview = new PipelineOverview(new Pipeline { ID = 4, Name = "Mainline" });

                create.TallyFileViewParam.RaiseFileChanged(folder.File("week2.csv", Tally));
                await create.Create(null);

                Assert.Same(create.PipelineOverview, window.Result);
                using (var storage = new Storage(program.State.CurrentProjectPath))
                {
                    // The stored name joins the pipeline name and the chosen file's name with an
                    // underscore: Mainline and week2.csv give Mainline_week2.csv.
                    var tally = storage.Files.Single(f => f.Name == "Mainline_week2.csv");
                    Assert.Equal("Tally File Inbox", tally.ParentFolder.Name);
                    Assert.NotNull(tally.Identifier);
                }
            }
        }

        [Fact]
        public async Task TheReportXmlIsMadeByThePipelinesServiceFromTheReportSettings()
        {
            // Every request is answered with the same XML body.
            using (var service = new LocalService(r => (200, "<Report/>")))
            using (var program = new ProgramServices())
            using (var folder = new TestFolder())
            {
                program.State.CurrentProjectPath = program.Connect.CreateLocalProject(program.State, "Pipes");
                var output = Path.Combine(folder.Path, "report.xml");

                // The client reaches the LocalService through the variable the service sets; 4 is
                // the pipeline id that appears in the URL.
                await program.Resolve<IPipelinesServiceClient>().DownloadReportXmlFile(4, output, new ReportSettings());

                Assert.Equal("<Report/>", File.ReadAllText(output));
                // Single also checks that exactly one request was made.
                Assert.Equal("POST", service.Requests.Single().Method);
                Assert.EndsWith("/pipelines/4/exports/reportxml", service.Requests.Single().Path);
            }
        }
    }
}
