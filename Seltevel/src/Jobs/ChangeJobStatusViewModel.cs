/*
 * Lets the user change a job's status and optionally add a comment, then sends the edited job to
 * the job service. The caller must set JobDetails first, because SelectedStatus reads and writes
 * that object's "status" attribute directly, so the edit lives in JobDetails itself. SaveAndClose
 * opens project storage to get the project identifier and location. It appends any NewComment to
 * the attributes, sends the update with the job's ETag, and closes the window with the response.
 * Failures are logged and shown in a dialog, and the window stays open.
 */
using Seltevel.Common;
using Seltevel.Common.Analytics;
using Seltevel.Common.JobService;
using Seltevel.Common.JobService.Response;
using Seltevel.ConnectAPI;
using Fusion;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Brimeto.Connect.Data;
using Brimeto.Connect.Data.Models;
using Brimeto.Connect.Data.Sync;
using App = Fusion.App;

namespace Seltevel.Jobs
{
    public class ChangeJobStatusViewModel : WindowViewModel
    {
        private readonly IApplicationState applicationState;
        private readonly ITodoSync todoSync;
        private readonly IJobServiceClient jobServiceClient;
        protected readonly ILogger log;

        [Obsolete("For XAML designer")]
        public ChangeJobStatusViewModel() { }

        public ChangeJobStatusViewModel(IApplicationState applicationState, IJobServiceClient jobServiceClient, ILogger logger, ITodoSync todoSync)
        {
            this.applicationState = applicationState;
            this.jobServiceClient = jobServiceClient;
            this.todoSync = todoSync;
            log = logger;
        }
        
        public JobItemResponse JobDetails { get; set; }
/// <summary>
/// Maps job service status keys to display text, and the dictionary is rebuilt on every read. The
/// first two values are dotted keys while the last two are literal labels.
/// </summary>
public Dictionary<string, string> Statuses => new Dictionary<string, string>
        {
            { "NEW",  "ToDos.Status.New" },
            { "IN_PROGRESS",  "ToDos.Status.InProgress" },
            {"RESOLVED", "Field Work Complete" },
            {"CLOSED", "QA Complete" }
        };
        public KeyValuePair<string, string> SelectedStatus
        {
            get
            {
                // Reads the status straight from JobDetails.Attributes, so JobDetails must be set
                // before binding. A status outside the four keys yields the default pair, whose
                // Key and Value are null.
                return Statuses.FirstOrDefault(ss => ss.Key == JobDetails.Attributes["status"]);
            }
            set
            {
                // Writing here only changes the job object that SaveAndClose later sends, so a
                // status pick is not saved until that command runs.
                JobDetails.Attributes["status"] = value.Key;
            }
        }

        public string NewComment { get; set; }

        private bool canSave = true;
        public bool CanSave { get => canSave; set => SetValue(ref canSave, value); }

        [CommandHandler]
        public async Task SaveAndClose(object parameter)
        {
            using (App.Busy())
            {
                try
                {
                    // CanSave stays false until the update finishes or fails. It is restored at
                    // the end of the method, after the busy scope has closed.
                    CanSave = false;
                    JobItemResponse response = null;
                    using (var store = new Storage(applicationState.CurrentProjectPath))
                    {
                        var project = store.Project.Get();

                        if (!string.IsNullOrEmpty(NewComment))
                        {
                            // The author is recorded as a TRN string built from the current user's
                            // UniqueId, and the timestamp is in UTC.
                            var comment = new JobApiComment
                            {
                                CreatedDateTime = DateTime.UtcNow,
                                CreatedByTidTrn = $"trn:tid:user:{applicationState.CurrentTIDUser.UniqueId}",
                                Comment = NewComment
                            };

                            // Without a comments attribute, a one-element array holding the new
                            // comment is stored. Otherwise the comment is converted to a JToken
                            // and appended to the existing JArray.
                            if (!JobDetails.Attributes.ContainsKey("comments"))
                                JobDetails.Attributes.Add("comments", new JobApiComment[] { comment });
                            else
                                (JobDetails.Attributes["comments"] as JArray).Add(JToken.FromObject(comment));
                        }

                        JobDetails.RootDataFile = null;

                        // The project TRN is derived from the identifier and location read from
                        // local storage, and the job's ETag is sent with the update.
                        response = await jobServiceClient.UpdateJob(JobDetails.JobId, jobServiceClient.GetProjectTrnId(project.Identifier, project.Location), JobDetails.ETag, JobDetails);

                        // A null response is turned into an exception so it takes the same logging
                        // and message path as any other failure.
                        if (response == null)
                            throw new Exception("Failed to update job");
                    }

                    AnalyticsFacade.SendJobStatusChangedEvent();
                    // Closing with the response hands the updated job back to whoever opened the
                    // window. This line is reached only on success.
                    Window.Close(response);
                }
                catch (Exception e)
                {
                    // On any failure the window stays open, and the user's edits remain in
                    // JobDetails.
                    log.Error("Save failed", e);
                    Host.UI.ShowMessageDialog("There was an unexpected error saving changes. Please refresh the page and try again.", null, "Geometry.Alert", new[] { "TC.Common.Close" }, null, null);
                }
            }

            CanSave = true;
        }
    }
}
