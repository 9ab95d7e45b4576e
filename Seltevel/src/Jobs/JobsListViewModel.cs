/*
 * Presents the current project's jobs from the job service as a filterable, searchable, sortable
 * and groupable list, and runs the commands that create, open, clone, template, close, delete and
 * bulk-download jobs. LoadJobItems pulls the project, fetches the job responses and wraps each one
 * in a JobListItem with access and visibility set. GroupJobItems then builds the groups, and
 * DoRefresh puts either a flat sorted list or group headers followed by their rows into ListItems
 * on the dispatcher thread. Search text and the user filter only switch each item's Visible flag.
 * The current sorter and grouping decide ordering when the lazy item sequence is enumerated. The
 * published sync handlers react to to-do pushes and pulls, and a pull starts a background
 * DoRefresh.
 */
using Seltevel.Attachments;
using Seltevel.Common;
using Seltevel.Common.Analytics;
using Seltevel.ConnectAPI;
using Seltevel.JobService;
using Fusion;
using Microsoft.CSharp.RuntimeBinder;
using Newtonsoft.Json.Linq;
using Brimeto.Connect.Data;
using Brimeto.Connect.Data.Models;
using Seltevel.OtherAPIs;
using Seltevel.Properties;
using Seltevel.Team;
using Seltevel.Utils;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Xml.Linq;
using System.Xml.XPath;
using Seltevel.ProjectsFeature.ConnectAPI;
using Seltevel.Common.JobService;
using Seltevel.Common.JobService.Response;

namespace Seltevel.Jobs
{
    /// <summary>
    /// The view model keeps one working list (jobListItems) and derives everything shown from it. A
    /// change to sorting, search, filter or group expansion only re-enumerates that list, while a
    /// sync, a change of grouping or project selection reloads it from the job service.
    /// </summary>
    public class JobsListViewModel : JobBaseViewModel
    {
        /// <summary>
        /// Used only by LoadJobItems, which pulls the project before each reload because edit and
        /// review views may have left it unsynchronized.
        /// </summary>
        private readonly IProjectSynchronizer projectSynchronizer;
        /// <summary>
        /// These localization keys double as the filter values that IsVisibleToCurrentUser compares
        /// UserFilter against, so the UI must hand back the key itself, not its translated text.
        /// </summary>
        private const string UserFilterAll = "TC.Common.All";
        private const string UserFilterAssigned = "TC.ToDos.AssignedToMe";
        private const string UserFilterCreated = "TC.ToDos.CreatedByMe";

        /// <summary>
        /// Drives row order in both flat and grouped listings, and group order when its Name equals
        /// the grouping name. When ChangeSorting leaves it with no direction, ResetToDefaultSorting
        /// puts CreatedSorter back, descending.
        /// </summary>
        private SortingColumnDescriptor<JobListItem> currentSorter;
        /// <summary>
        /// Null until the first LoadJobItems. It is replaced as a whole on each load, and
        /// OnChangeStatus, OnClose and OnDelete replace or remove single entries in place between
        /// loads.
        /// </summary>
        private List<JobListItem> jobListItems;
        /// <summary>
        /// Each descriptor supplies a display value and a key used to group and order groups. The
        /// first entry, "All", means no grouping at all.
        /// </summary>
        private readonly List<PropertyDescriptor<JobListItem>> groupDescriptors;
        /// <summary>
        /// The visible sort columns, whose direction ChangeSorting clears when the user switches
        /// column. CreatedSorter is not in this list, so ChangeSorting never clears it.
        /// </summary>
        private readonly List<SortingColumnDescriptor<JobListItem>> sortDescriptors;
        /// <summary>
        /// Holds one of the three UserFilter keys. The design-time constructor writes it directly,
        /// and the runtime constructor goes through the UserFilter setter.
        /// </summary>
        private string userFilter;
        private bool isLoading = true;
        private Progress progress;
        private string searchText;
        private JobReviewViewModel jobReviewViewModel;
        private IJobFoldersClient jobFoldersClient;
        private IJobServiceClient jobServiceClient;

        // List of keys defined for user filter options
        private readonly List<string> userFilterOptionKeys = new List<string>
    {
        UserFilterAssigned,
        UserFilterCreated,
        UserFilterAll
    };

        /// <summary>
        /// Set only while OnDownloadAllJobs runs, so the view can bind to the bulk download's
        /// progress messages, and reset to null afterwards.
        /// </summary>
        public Progress Progress
        {
            get => progress;
            set => SetValue(ref progress, value);
        }

        /// <summary>
        /// For UI design tools only.
        /// </summary>
        [Obsolete("For UI design tools only.")]
        public JobsListViewModel()
        {
            // Design-time sample data: a fixed creator shared by every sample job.
            var creator = new JobAPIPersonResponse
            {
                Email = "test@user.example",
                Name = "Teemu Testaaja"
            };

            // Builds sample jobs that differ only in name, each with one assignee and status NEW.
            Func<string, JobUIItem> jobItem = (text) => new JobUIItem
            {
                CreatedBy = creator,
                CreatedDateTime = new DateTime(),
                ModifiedDateTime = new DateTime(),
                Name = text,
                Description = "Test Description",
                Assignees = new List<JobAPIPersonResponse>
            {
                new JobAPIPersonResponse
                {
                    Email = "another@user.example",
                    Name = "Charlie Brown"
                }
            },
                Status = "NEW"
            };

            // The three sample rows go straight into ListItems, with no grouping and no sort
            // applied.
            ListItems = new ItemsSource<object>(new[]
            {
            new JobListItem(jobItem("Thirty Two Characters Maaaaaaaax")),
            new JobListItem(jobItem("Shorter name")),
            new JobListItem(jobItem("Third job with a comment"))
        });

            // With no descriptors, GroupingOptions is empty in the designer.
            groupDescriptors = new List<PropertyDescriptor<JobListItem>>();

            JobNameSorter = new SortingColumnDescriptor<JobListItem>("Job", item => item.Summary);
            // The author column starts in the ascending state here, whereas at runtime every
            // column starts with no direction and only CreatedSorter has one.
            AuthorSorter = new SortingColumnDescriptor<JobListItem>("TC.Common.Author", item => item.CreatedBy.Name)
            {
                IsSortingByAscending = true
            };
            AssignedToSorter = new SortingColumnDescriptor<JobListItem>("TC.Common.Assignee", item => item.AssignedTo);
            ModifiedSorter = new SortingColumnDescriptor<JobListItem>("TC.Common.LastModified",
                item => item.ModifiedSortable);
            StatusSorter =
                new SortingColumnDescriptor<JobListItem>("TC.Common.Status", item => item.StatusRank.ToString(CultureInfo.InvariantCulture));
            FolderLocationSorter = new SortingColumnDescriptor<JobListItem>("TC.Common.FolderLocation",
                item => item.FolderLocation);
            DescriptionSorter = new SortingColumnDescriptor<JobListItem>("TC.Common.Description",
                item => item.Description);
            // Writes the field directly, which skips the setter's visibility pass, and picks the
            // first key, "assigned to me".
            userFilter = userFilterOptionKeys.First();

            // isLoading starts as true, so this clears the busy state for the designer.
            IsLoading = false;
        }

        public JobsListViewModel(
            Seltevel.Common.IApplicationState applicationState,
            IAttributesClient attributesClient,
            ILocalJobConverterClient jobConverterClient,
            IRemoteJobConverterClient remoteJobConverterClient,
            IFileSynchronizer fileSync,
            ILogger logger,
            ITodoSync todoSync,
            Seltevel.OtherAPIs.ICoordinatesApiClient coordinatesApiClient,
            JobReviewViewModel jobReviewViewModel,
            IJobFoldersClient jobFoldersClient,
            IProjectSynchronizer projectSynchronizer,
            IJobServiceClient jobServiceClient) : base(applicationState, attributesClient, jobConverterClient, remoteJobConverterClient, logger, fileSync, todoSync, jobServiceClient, coordinatesApiClient)
        {
            // An empty source until the first DoRefresh, so HasJobs reads false before any load.
            ListItems = new ItemsSource<object>(null);
            this.projectSynchronizer = projectSynchronizer;
            // Each descriptor takes a name, a value selector shown as the group header, and an
            // optional key selector used to group and order. The date groups truncate to .Date, so
            // all jobs from one day share a group, and the key is long.MaxValue minus the ticks. A
            // later day has more ticks and therefore a smaller key, and these keys all have 19
            // digits, so ordering the groups by ascending key lists the newest day first. Jobs
            // with an empty assignee are collected under "No Assignee".
            groupDescriptors = new List<PropertyDescriptor<JobListItem>>
        {
            new PropertyDescriptor<JobListItem>("All", null),
            new PropertyDescriptor<JobListItem>("TC.Common.Assignee",
                item => string.IsNullOrEmpty(item.AssignedTo) ? "No Assignee" : item.AssignedTo),
            new PropertyDescriptor<JobListItem>("TC.Common.Author", item => item.CreatorName),
            new PropertyDescriptor<JobListItem>("TC.Common.Status", item => Host.UI.GetLocalizedText(item.Status)),
            new PropertyDescriptor<JobListItem>("ToDos.CreatedDate",
                item => item.Job.CreatedDateTime.Date.ToString("D", CultureInfo.CurrentCulture),
                item => (long.MaxValue - item.Job.CreatedDateTime.Date.Ticks).ToString(CultureInfo.InvariantCulture)),
            new PropertyDescriptor<JobListItem>("ToDos.LastModifiedDate",
                item => item.Job.ModifiedDateTime.Date.ToString("D", CultureInfo.CurrentCulture),
                item => (long.MaxValue - item.Job.ModifiedDateTime.Date.Ticks).ToString(CultureInfo.InvariantCulture)),
            new PropertyDescriptor<JobListItem>("TC.Common.FolderLocation", item => item.FolderLocation),
            new PropertyDescriptor<JobListItem>("TC.Common.Description", item => item.Description),
        };

            // Sort keys are strings. Tick counts for present-day dates all have the same number of
            // digits, so string order matches time order.
            JobNameSorter = new SortingColumnDescriptor<JobListItem>("Job", item => item.Summary);
            ModifiedSorter = new SortingColumnDescriptor<JobListItem>("TC.Common.LastModified",
                item => item.Job.ModifiedDateTime.Ticks.ToString(CultureInfo.InvariantCulture));
            // CreatedSorter has an empty name, so it never equals groupingBy in CreateGroups. It
            // serves only as the default order set by ResetToDefaultSorting.
            CreatedSorter = new SortingColumnDescriptor<JobListItem>(string.Empty,
                item => item.Job.ModifiedDateTime.Ticks.ToString(CultureInfo.InvariantCulture));
            AuthorSorter = new SortingColumnDescriptor<JobListItem>("TC.Common.Author", item => item.CreatedBy.Name);
            AssignedToSorter = new SortingColumnDescriptor<JobListItem>("TC.Common.Assignee", item => item.AssignedTo);
            StatusSorter =
                new SortingColumnDescriptor<JobListItem>("TC.Common.Status", item => item.StatusRank.ToString(CultureInfo.InvariantCulture));
            FolderLocationSorter = new SortingColumnDescriptor<JobListItem>("TC.Common.FolderLocation", item => item.FolderLocation);
            DescriptionSorter =
                new SortingColumnDescriptor<JobListItem>("TC.Common.Description", item => item.Description);

            // Only these columns are cleared on a column switch, and CreatedSorter is left out.
            sortDescriptors = new List<SortingColumnDescriptor<JobListItem>>
        {
            JobNameSorter,
            ModifiedSorter,
            AuthorSorter,
            AssignedToSorter,
            StatusSorter,
            FolderLocationSorter,
            DescriptionSorter
        };

            // Goes through the setter. jobListItems is still null here, so the setter only
            // refreshes the empty ListItems.
            UserFilter = userFilterOptionKeys.Last(); // All TODOs
            // Must run after CreatedSorter is assigned above, since it dereferences it.
            ResetToDefaultSorting();
            // Sets the field rather than the GroupingBy property, because the property setter
            // would start a background DoRefresh from inside the constructor.
            // GroupingOptions.First() is "All", meaning no grouping.
            groupingBy = GroupingOptions.First();
            // Stays empty until LoadProjectTemplates fills it with "New job" plus one option per
            // template file.
            NewJobOptions = new List<NewJobOption>();
            this.jobReviewViewModel = jobReviewViewModel;
            this.jobFoldersClient = jobFoldersClient;
            this.jobServiceClient = jobServiceClient;
        }

        /// <summary>
        /// Newest first by CreatedSorter. The direction of any other column is left as it was.
        /// </summary>
        private void ResetToDefaultSorting()
        {
            currentSorter = CreatedSorter;
            currentSorter.IsSortingByAscending = false;
        }

        /// <summary>
        /// Setting this property does not recompute visibility. UpdateSearchText writes the field
        /// and reapplies the search to every item.
        /// </summary>
        public string SearchText
        {
            get => searchText;
            set => SetValue(ref searchText, value);
        }

        public bool IsLoading
        {
            get => isLoading;
            private set => SetValue(ref isLoading, value);
        }

        public IEnumerable<NewJobOption> NewJobOptions { get; private set; }

        public SortingColumnDescriptor<JobListItem> JobNameSorter { get; private set; }
        public SortingColumnDescriptor<JobListItem> CreatedSorter { get; private set; }
        public SortingColumnDescriptor<JobListItem> ModifiedSorter { get; private set; }
        public SortingColumnDescriptor<JobListItem> AuthorSorter { get; private set; }
        public SortingColumnDescriptor<JobListItem> AssignedToSorter { get; private set; }
        public SortingColumnDescriptor<JobListItem> StatusSorter { get; private set; }
        public SortingColumnDescriptor<JobListItem> FolderLocationSorter { get; private set; }
        public SortingColumnDescriptor<JobListItem> DescriptionSorter { get; private set; }

        public ItemsSource<object> ListItems { get; private set; }

        /// <summary>
        /// Enumerates ListItems, so the result follows the current visibility. DoRefresh raises its
        /// change notification after each rebuild.
        /// </summary>
        public bool HasJobs => ListItems?.Any() == true;

        [CommandHandler]
        public async Task CreateJob(object parameter)
        {
            try
            {
                if (parameter is NewJobOption option && option.Id > 0)
                {
                    using (App.Busy())
                    {
                        using (var store = new Storage(aos.CurrentProjectPath))
                        {
                            var templateFile = store.Files.Get(option.Id);

                            if (templateFile != null)
                            {
                                var localPath = templateFile.GetContentPath();

                                // Runs before the existence check below, so a template not yet
                                // downloaded is fetched first.
                                await PullTemplateFile(templateFile);

                                if (File.Exists(localPath))
                                {
                                    // Returns null for extensions other than .job, .jot and .jxl,
                                    // in which case nothing opens and no message is shown.
                                    var templateDoc = await GetTemplateXmlDocument(templateFile);

                                    if (templateDoc != null)
                                    {
                                        // always clear the fieldbook
                                        templateDoc.XPathSelectElement("JOBFile/FieldBook")?.RemoveAll();

                                        HandleEmbeddedPoints(templateDoc);

                                        // Unlike the blank case, the editor receives the prepared
                                        // XDocument as its parameter.
                                        Host.Invoke<SeltevelDesktop_ChangeView>(m => m.Invoke(MainWindowViewModel.CreateJob, templateDoc));
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    Host.Invoke<SeltevelDesktop_ChangeView>(m => m.Invoke(MainWindowViewModel.CreateJob, null));
                }
            }
            catch (Exception ex)
            {
                aot.Error("Failed to create job", ex);
            }
        }

        /// <summary>
        /// The dialog appears only when Reductions holds at least one Point. If the user gives any
        /// answer other than "Yes", the points are dropped.
        /// </summary>
        private void HandleEmbeddedPoints(XDocument templateDoc)
        {
            var templateContainsPoints = templateDoc.XPathSelectElements("JOBFile/Reductions/Point").Any();

            var includePoints = !templateContainsPoints ||
                Host.UI.ShowMessageDialog(
                    "This template contains points. Do you want to include these points in the new job?",
                "Include Points", null, new[] { "Yes", "No" }, "Yes", "No") == "Yes";

            // if template contains points and not including them then remove reductions
            if (templateContainsPoints && !includePoints)
            {
                // RemoveNodes empties Reductions but keeps the element itself in the document.
                templateDoc.XPathSelectElement("JOBFile/Reductions")?.RemoveNodes();
            }
        }

        private async Task<XDocument> GetTemplateXmlDocument(LocalFile templateFile)
        {
            var extensions = new[] { ".job", ".jot" };
            if (extensions.Any(xx => xx.Equals(Path.GetExtension(templateFile.Name), StringComparison.InvariantCultureIgnoreCase)))
            {
                return await ExportJob(templateFile.GetContentPath());
            }
            if (".jxl".Equals(Path.GetExtension(templateFile.Name), StringComparison.InvariantCultureIgnoreCase))
            {
                return XDocumentHelper.LoadUsingStream(templateFile.GetContentPath());
            }
            return null;
        }

        private async Task PullTemplateFile(LocalFile templateFile)
        {
            if (templateFile != null)
            {
                var localPath = templateFile.GetContentPath();

                // Not available locally, so fetch it from the server now (blocking the UI).
                if (!File.Exists(localPath))
                {
                    using (var p = new Progress())
                    {
                        await fileSync.PullContentAsync(Host, templateFile.Id, p);
                    }
                }
            }
        }

        [CommandHandler]
        public async Task RefreshJobList()
        {
            IsLoading = true;
            try
            {
                using (var store = new Storage(aos.CurrentProjectPath))
                {
                    var project = store.Project.Get();
                    await jobServiceClient.SyncAllJobs(jobServiceClient.GetProjectTrnId(project.Identifier, project.Location));
                }
                await todoSync.PullAsync(Host);
            }
            catch (Exception ex)
            {
                aot.Error("Failed to refresh job list", ex);
                IsLoading = false;
            }
        }

        [CommandHandler]
        public void ChangeSorting(object parameter)
        {
            if (parameter is SortingColumnDescriptor<JobListItem> descriptor)
            {
                if (descriptor != currentSorter)
                {
                    sortDescriptors.ForEach(sort => sort.IsSortingByAscending = null);
                    currentSorter = descriptor;
                }

                descriptor.AssignSortOrder();

                if (!descriptor.IsSortingByAscending.HasValue)
                {
                    ResetToDefaultSorting();
                }

                ListItems.Refresh();
            }
        }

        [CommandHandler]
        public void UpdateSearchText(object parameter)
        {
            searchText = parameter as string;

            if (CurrentProject != null && !string.IsNullOrEmpty(aos.CurrentProjectPath))
            {
                using (var storage = new Storage(aos.CurrentProjectPath))
                {
                    jobListItems?.ForEach(item => item.UpdateVisibility(searchText, IsVisibleToCurrentUser(item.Job, storage)));
                }

                ListItems.Refresh();
            }
        }

        [CommandHandler]
        public void ToggleGroupExpandedState(object parameter)
        {
            if (parameter is JobListGroup group)
            {
                group.IsExpanded = !group.IsExpanded;
                ListItems.Refresh();
            }
        }

        [CommandHandler]
        public async Task OpenJob(object parameter)
        {
            try
            {
                JobListItem item = parameter as JobListItem;
                using (App.Busy())
                {
                    await DoOpen(item);
                }
            }
            catch (Exception ex)
            {
                if (ex.isProjectDeleted())
                {
                    await Host.Invoke<SeltevelDesktop_ProjectDeleted>(m => m.Invoke(aos.CurrentProjectPath, true));
                }
                aot.Error("Problem opening job", ex);
            }
        }

        [CommandHandler(MeasurePerformance = false)]
        public async Task OnSaveAsTemplate(object parameter)
        {
            if (parameter is JobListItem item)
            {
                // Prompt to update the template name
                var templateName = Host.UI.ShowDialog("Seltevel.Name", "Template Name") as string;

                // A cancelled or empty name ends the command before any busy indicator or
                // download.
                if (!string.IsNullOrEmpty( templateName))
                {
                    using (App.Busy())
                    {
                        XDocument templateDoc = null;

                        using (var store = new Storage(aos.CurrentProjectPath))
                        {
                            var project = store.Project.Get();

                            var templateXmlDoc = await GetJxlFromJobService(item.Job.Name, item.Job.JobId);

                            if (templateXmlDoc != null)
                            {
                                templateDoc = templateXmlDoc;
                            }
                            else
                            {
                                //Set a temporary path to download the job file
                                string downloadedFileName = Path.Combine(aos.AppDataFolder, $"{Guid.NewGuid().ToString()}.job");
                                JobAttachmentResponse rootData = await jobServiceClient.GetJobAttachmentDetails(item.Job.JobId, jobServiceClient.GetProjectTrnId(project.Identifier, project.Location), item.JobItemResponseState.RootDataFile?.AttachmentId);
                                // A GUID file name keeps parallel or repeated downloads from
                                // overwriting each other. The file is deleted only when the
                                // download succeeds and its conversion returns.
                                var downloadSuccess = await jobServiceClient.DownloadFileAsync(downloadedFileName, rootData.DownloadUrl);

                                if (downloadSuccess)
                                {
                                    templateDoc = await ExportJob(downloadedFileName);
                                    File.Delete(downloadedFileName);
                                }
                            }
                        }

                        if (templateDoc == null)
                        {
                            // Marshals the dialog onto the UI thread, since the code after the
                            // awaits above may be running elsewhere.
                            System.Windows.Application.Current.Dispatcher.Invoke(() => Host.UI.ShowMessageDialog("Failed to create template. Please try again later", "Template Creation"));
                            return;
                        }

                        // Same rule as HandleEmbeddedPoints, but asked only after the document has
                        // been fetched or converted.
                        bool templateContainsPoints = templateDoc.XPathSelectElements("JOBFile/Reductions/Point").Any();
                        bool includePoints = !templateContainsPoints ||
                            Host.UI.ShowMessageDialog("Copy job points to the template?",
                            "Template Creation", null, new[] { "Yes", "No" }, "Yes", "No") == "Yes";

                        // always clear the fieldbook
                        templateDoc.XPathSelectElement("JOBFile/FieldBook")?.RemoveNodes();

                        // if template contains points and not including them then remove reductions
                        if (templateContainsPoints && !includePoints)
                        {
                            templateDoc.XPathSelectElement("JOBFile/Reductions")?.RemoveNodes();
                        }

                        // export doc to temp file then tag it to the project
                        var templateName2 = Path.GetFileNameWithoutExtension(templateName) + ".jxl";
                        // The extension is forced to .jxl. For example, "Road" and "Road.job" both
                        // become "Road.jxl", and "a.b" becomes "a.jxl".
                        var templatePath = Path.Combine(aos.AppDataFolder, templateName2);
                        templateDoc.Save(templatePath);

                        using (var p = new Progress())
                        {
                            // MultiFile lets this template sit beside the project's other template
                            // files under the same tag.
                            await AddOrUpdateAndTagFiles(p,
                                new[]
                                {
                                    new TaggedFile
                                    {
                                         Name = templateName2,
                                         FilePath = templatePath,
                                         Settings = new[] { new SettingsData { ConnectTag = SettingsData.JobTemplateFileTag, MultiFile = true } }
                                    }
                                },
                                "Configuration",
                                false);
                        }

                        // Cleanup the temp file
                        File.Delete(templatePath);

                        // Reloads NewJobOptions so the new template shows up as a "New job from"
                        // entry.
                        await LoadProjectTemplates();
                    }
                }
            }
        }

        [CommandHandler(MeasurePerformance = false)]
        public async Task OnNewJobFromThis(object parameter)
        {
            try
            {
                if (parameter is JobListItem item)
                {
                    dynamic result = Host.UI.ShowDialog("Seltevel.CloneJob", item.Job.Status);
                    string jobName = result.JobName;
                    if (!string.IsNullOrEmpty(jobName))
                    {
                        using (App.Busy())
                        {
                            // we need to clone the todo & all attachments
                            Todo sourceTodo = await todoSync.PullAsync(Host, JobTodoConverter.GetTodoIdFromJobId(item.Job));

                            await fileSync.PullAsync(Host);

                            // The source job's name is stored as the new to-do's text, and the
                            // name the user entered becomes its title.
                            var newTodo = new Todo
                            {
                                Identifier = Guid.NewGuid().ToString(),
                                Priority = "NORMAL",
                                Status = result.Status,
                                Type = "Survey",
                                Title = jobName,
                                Text = item.Job.Name,
                                AssignedTo = new List<Principal>()
                            };

                            foreach (JobAPIPersonResponse person in item.Job.Assignees)
                            {
                                newTodo.AssignedTo.Add(JobTodoConverter.ConvertJobAPIPersonToTodoPerson(person));
                            }

                            using (var store = new Storage(aos.CurrentProjectPath))
                            {
                                var project = store.Project.Get();
                                Todo storeTodo = store.Todos.Insert(newTodo);
                                var jobFileName = await GetJobFileName(sourceTodo);
                                // Collects the local ids of attachments that MoveCloneJobRefFiles
                                // pushed as project reference files.
                                var addedProjectRefFileIds = new List<long>();

                                await CloneAttachedFiles(sourceTodo, store, jobFileName, jobName, addedProjectRefFileIds, storeTodo);

                                // Pushing and then pulling round-trips the new to-do and its
                                // embedded job file through the server before it is read back.
                                await todoSync.PushAsync(Host);
                                await todoSync.PullAsync(Host);
                                await fileSync.PullAsync(Host);

                                // Re-read by local Id after the sync, so the Identifier used below
                                // is the one stored after the round trip.
                                Todo remoteToDo = store.Todos.Get(storeTodo.Id);

                                await jobServiceClient.SyncSingleJob(
                                            jobServiceClient.GetJobTrnId(remoteToDo.Identifier),
                                            jobServiceClient.GetProjectTrnId(project.Identifier, project.Location));
                                // The attribute is updated only if the server already holds it for
                                // the new to-do. GetValidFileName turns the job name into the
                                // value stored there.
                                ConnectAttribute attachmentNameAttribute =
                                    await attributesClient.GetToDoAttributeAsync(remoteToDo.Identifier, SettingsData.JobAttachmentNameTag);

                                if (attachmentNameAttribute != null)
                                {
                                    await attributesClient.SetToDoAttributeValueAsync(remoteToDo.Identifier, attachmentNameAttribute.Id, GetValidFileName(jobName));
                                }

                                //Copy the associated files list from the old job and update on the new copy
                                var jobDoc = await GetCurrentJobXML(remoteToDo);
                                // Copies the AssociatedFiles element as raw XML text. Nothing is
                                // saved when the job XML or the element is missing.
                                var cloneAssociatedFilesAttr = jobDoc?.XPathSelectElement("JOBFile/Environment/AssociatedFiles");
                                if (cloneAssociatedFilesAttr != null)
                                {
                                    await SaveAssociatedFilesAttribute(remoteToDo.Identifier, cloneAssociatedFilesAttr.ToString());
                                }
                            }

                            await DoRefresh();
                            AnalyticsFacade.SendExistingJobCreateEvent();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                if (ex.isProjectDeleted())
                {
                    await Host.Invoke<SeltevelDesktop_ProjectDeleted>(m => m.Invoke(aos.CurrentProjectPath, true));
                }
                aot.Error("Failed to clone job", ex);
            }

        }

        private async Task CloneAttachedFiles(Todo sourceTodo, Storage store, string jobFileName, string jobName, List<long> addedProjectRefFileIds, Todo storeTodo)
        {
            foreach (var attachment in sourceTodo.GetAttachedFiles(store))
            {
                // Null when the store has no such file. File.Exists(null) returns false, so the
                // pull below is still attempted.
                var sourceFilePath = store.Files.Get(attachment.LocalFile.Identifier)?.GetContentPath();

                await PullToDoAttachment(sourceFilePath, attachment, sourceTodo);

                var jobFileName2 = Path.GetFileNameWithoutExtension(attachment.LocalFile.Name);
                var targetFileExtension = Path.GetExtension(attachment.LocalFile.Name);
                var extensions = new[] { ".job", ".jxl" };
                if (jobFileName2.Equals(jobFileName, StringComparison.InvariantCultureIgnoreCase) &&
                    extensions.Any(xx => xx.Equals(targetFileExtension, StringComparison.InvariantCultureIgnoreCase)))
                {
                    await CloneJobFile(jobFileName2, jobFileName, store, attachment, jobName, targetFileExtension, sourceFilePath, storeTodo);
                }
                else
                {
                    await MoveCloneJobRefFiles(attachment, sourceFilePath, store, sourceTodo, addedProjectRefFileIds);
                }
            }
        }

        private async Task MoveCloneJobRefFiles(AttachmentDescriptor attachment, string sourceFilePath, Storage store, Todo sourceTodo, List<long> addedProjectRefFileIds)
        {
            var jobFiles = new[] { attachment.LocalFile.Name };

            using (var p = new Progress())
            {
                var result = await AddOrUpdateAndTagFiles(p,
                    jobFiles.Select(name => new TaggedFile
                    {
                        Name = attachment.LocalFile.Name,
                        FilePath = sourceFilePath,
                        Settings = new[] { new SettingsData { ConnectTag = SettingsData.ProjectReferenceFilesTag, MultiFile = true } }
                    }).ToArray(),
                    "Configuration",
                    false);

                var addedRef = result.PushedFiles.Any(ff => ff.Name == attachment.LocalFile.Name);

                if (addedRef)
                {
                    // Delete the reference from our to-do
                    store.Attachments.Unlink(sourceTodo, attachment.EntityDescriptor);

                    addedProjectRefFileIds.AddRange(result.PushedFiles.Select(ff => ff.StoreFileLocalId).ToArray());
                }
            }
        }

        private async Task CloneJobFile(string targetFileName, string jobFileName, Storage store, AttachmentDescriptor attachment, string jobName, string targetFileExtension, string sourceFilePath, Todo storeTodo)
        {
            if (targetFileName.Equals(jobFileName, StringComparison.InvariantCultureIgnoreCase))
            {
                targetFileName = GetValidFileName(jobName);
            }

            // A GUID temp name avoids clashes, and keeping the source extension makes the embedded
            // file's type match the original.
            var tempPath = Path.Combine(aos.AppDataFolder, $"{Guid.NewGuid()}{targetFileExtension}");

            // Clone the job file with an updated job name
            if (attachment.LocalFile.Name.Equals(jobFileName + ".jxl", StringComparison.InvariantCultureIgnoreCase))
            {
                // Clone XML job file with new job name and save to temp file
                var doc = XDocumentHelper.LoadUsingStream(sourceFilePath);
                // Assumes the root JOBFile element carries a jobName attribute and replaces its
                // value.
                doc.Element("JOBFile").Attribute("jobName").Value = jobName;
                doc.Save(tempPath);
            }
            else
            {
                // Clone compiled job file and save to temp file
                File.Copy(sourceFilePath, tempPath, overwrite: true);
                // Clears attributes such as read-only carried over from the source, which would
                // otherwise make the later File.Delete throw.
                File.SetAttributes(tempPath, FileAttributes.Normal);
            }

            using (var stream = new FileStream(tempPath, FileMode.Open, FileAccess.Read))
            {
                // The stream is closed by the using block before the temp file is deleted below,
                // because deleting an open file fails.
                await store.Attachments.EmbedFileAsync(storeTodo.Id,
                    $"{targetFileName}{targetFileExtension}", stream);
            }

            File.Delete(tempPath);
        }

        private async Task PullToDoAttachment(string sourceFilePath, AttachmentDescriptor attachment, Todo sourceTodo)
        {
            if (!File.Exists(sourceFilePath))
            {
                using (var p = new Progress())
                {
                    await todoSync.PullAttachmentsAsync(Host, sourceTodo.Identifier, p, new[] { attachment.LocalFile.Id });
                }
            }
        }

        [CommandHandler(MeasurePerformance = false)]
        public void OnChangeStatus(object parameter)
        {
            JobListItem item = parameter as JobListItem;

            if (item != null)
            {
                using (var store = new Storage(aos.CurrentProjectPath))
                {
                    var jobItemResponse = Host.UI.ShowDialog("Seltevel.ChangeJobStatus", item.JobItemResponseState) as JobItemResponse;
                    var toDoIndex = jobListItems.FindIndex(j => j.Job.JobId == item.Job.JobId);
                    if (toDoIndex != -1 && jobItemResponse != null)
                    {
                        jobListItems[toDoIndex] = new JobListItem(new JobUIItem(jobItemResponse), jobItemResponse) { UserHasFullAccess = UserHasWriteAccess(item) };
                        jobListItems[toDoIndex].UpdateVisibility(this.SearchText, true);
                    }

                    System.Windows.Application.Current.Dispatcher.Invoke(
                        () =>
                        {
                            // A null groupedItems means no grouping is active, so the flat
                            // iterator is used. Otherwise the grouped iterator built from the
                            // current groups is used.
                            ListItems.Items = groupedItems == null ? GetNonGroupListItems() : GetGroupListItems();
                            ListItems.Refresh();
                        });
                }
            }
        }

        [CommandHandler]
        public async Task OnDelete(object parameter)
        {
            try
            {
                JobListItem item = parameter as JobListItem;
                if (item != null)
                {
                    IsLoading = true;
                    Project project = null;
                    try
                    {
                        using (var store = new Storage(aos.CurrentProjectPath))
                        {
                            project = store.Project.Get();

                            // The item's own response state is changed before the call, so the
                            // local object carries the new values whatever the service returns.
                            item.JobItemResponseState.LifeState = "SOFTDELETED";
                            item.JobItemResponseState.RootDataFile = null;
                            var jobItemResponse = await jobServiceClient.UpdateJob(item.Job.JobId, jobServiceClient.GetProjectTrnId(project.Identifier, project.Location), item.Job.ETag, item.JobItemResponseState);

                            if (jobItemResponse == null)
                            {
                                System.Windows.Application.Current.Dispatcher.Invoke(() => Host.UI.ShowMessageDialog("There was a problem deleting the job. Please refresh the page and try again.", "Job Deletion Error"));
                                return;
                            }

                            // Delete Project Service folder along with Job API files
                            jobFoldersClient.DeleteFolder(item.FolderLocation);

                            jobListItems.Remove(item);
                            System.Windows.Application.Current.Dispatcher.Invoke(
                                () =>
                                {
                                    ListItems.Items = groupedItems == null ? GetNonGroupListItems() : GetGroupListItems();
                                    ListItems.Refresh();
                                });
                            // Raised in addition to the refresh so that bindings to ListItems
                            // itself re-read it.
                            this.RaisePropertyChanged("ListItems");
                        }
                    }
                    catch (Exception ex)
                    {
                        aot.Warn($"Problem deleting job {item.Job?.Name} from store", ex);
                    }
                }
            }
            catch (Exception ex)
            {
                aot.Error("Failed to delete job todo", ex);
            }
            finally
            {
                IsLoading = false;
            }
        }

        [CommandHandler]
        public async Task OnClose(object parameter)
        {
            try
            {
                JobListItem item = parameter as JobListItem;

                if (item != null)
                {
                    using (var store = new Storage(aos.CurrentProjectPath))
                    {
                        store.Todos.Get(JobTodoConverter.GetTodoIdFromJobId(item.Job));

                        var project = store.Project.Get();

                        item.JobItemResponseState.Attributes["status"] = "CLOSED";
                        item.JobItemResponseState.RootDataFile = null;
                        var updatedItem = await jobServiceClient.UpdateJob(item.Job.JobId, jobServiceClient.GetProjectTrnId(project.Identifier, project.Location), item.JobItemResponseState.ETag, item.JobItemResponseState)
                            ?? throw new Exception("Failed to close job");

                        var toDoIndex = jobListItems.FindIndex(j => j.Job.JobId == item.Job.JobId);
                        if (toDoIndex != -1)
                        {
                            jobListItems[toDoIndex] = new JobListItem(new JobUIItem(updatedItem), updatedItem) { UserHasFullAccess = UserHasWriteAccess(item) };
                            jobListItems[toDoIndex].UpdateVisibility(this.SearchText, true);
                        }

                        System.Windows.Application.Current.Dispatcher.Invoke(
                            () =>
                            {
                                ListItems.Items = groupedItems == null ? GetNonGroupListItems() : GetGroupListItems();
                                ListItems.Refresh();
                            });
                        this.RaisePropertyChanged("ListItems");
                    }
                }
            }
            catch (Exception ex)
            {
                // Logs the innermost exception, so the failure from the service call is recorded
                // rather than a wrapper around it.
                aot.Error("Failed to close job todo", ex.GetBaseException());
                Host.UI.ShowMessageDialog("There was an unexpected problem closing the job. Please refresh the page and try again.", "Unexpected Error");
            }
        }

        [CommandHandler]
        public async Task OnDownloadAllJobs()
        {
            string existingDownloadPath = Settings.Default.ProjectJobsDownloadFolder;

            // Dialog to choose a folder.
            string newDownloadPath = Host.UI.ShowFolderPickerDialog("Job Download Folder", string.IsNullOrEmpty(existingDownloadPath) ? null : existingDownloadPath);

            if (!string.IsNullOrEmpty(newDownloadPath))
            {
                try
                {
                    DirectoryInfo info = new DirectoryInfo(newDownloadPath);

                    // The parent is stored rather than the picked folder. For example, picking
                    // Downloads\ProjectA saves Downloads, so the next picker starts beside the
                    // earlier choice.
                    string currentDownloadPath = info.Parent.FullName;

                    if (string.Compare(currentDownloadPath, existingDownloadPath, StringComparison.InvariantCultureIgnoreCase) != 0)
                    {
                        // Save the new path to the custom settings.
                        Settings.Default.ProjectJobsDownloadFolder = currentDownloadPath;
                        Settings.Default.Save();
                    }

                    jobReviewViewModel.Host = Host;
                    jobReviewViewModel.ProjectName = CurrentProject.Name;

                    // Assigning the property lets the view show the reports. The progress object
                    // is disposed when the loop ends, and the finally block sets the property back
                    // to null.
                    using (Progress = new Progress())
                    {
                        Progress.Report("Downloading all jobs ...");

                        await fileSync.PullAsync(Host);

                        var count = 1;
                        var message = string.Empty;
                        foreach (var jobItem in jobListItems)
                        {
                            var jobIsOpen = true;

                            message = $"Syncing {jobItem.Job.Name}.job with Brimeto Connect. Processing {count} of {jobListItems.Count} jobs ..";
                            Progress.Report(message);
                            message = $"Downloading attachments for {jobItem.Job.Name}.job from Brimeto Connect. Processing {count} of {jobListItems.Count} jobs ..";
                            Progress.Report(message);

                            // The review view model is reused for every job. Each pass points it
                            // at the next item before OpenJob and DoDownload run.
                            jobReviewViewModel.JobItem = jobItem;

                            try
                            {
                                message = $"Opening {jobItem.Job.Name}.job. Processing {count} of {jobListItems.Count} jobs ..";
                                Progress.Report(message);

                                await jobReviewViewModel.OpenJob(false);
                            }
                            catch (Exception ex)
                            {
                                jobIsOpen = false;
                                aot.Error($"OpenJob task faulted for job {jobItem.Job.Name}", ex);
                                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                                {
                                    Host.UI.ShowMessageDialog("Sorry, there was a problem opening the job. The job files cannot be downloaded.");
                                });
                            }
                            try
                            {
                                if (jobIsOpen)
                                {
                                    message = $"Downloading {jobItem.Job.Name}.job to local folder, {count} of {jobListItems.Count} jobs ..";
                                    Progress.Report(message);
                                    await jobReviewViewModel.DoDownload(newDownloadPath);
                                }
                                // The counter advances in every case except when DoDownload
                                // throws.
                                count += 1;
                            }
                            catch (Exception ex)
                            {
                                aot.Error($"Download Job task faulted for job {jobItem.Job.Name}", ex);
                                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                                {
                                    Host.UI.ShowMessageDialog("Sorry, there was a problem downloading the job " + jobItem.Job.Name + ". The job files cannot be downloaded.");
                                });
                            }
                        }
                    }

                    AnalyticsFacade.SendDownloadAllJobsEvent();
                    // Starting a process with a folder path opens that folder through the shell.
                    Process.Start(newDownloadPath);
                }
                catch (Exception ex)
                {
                    aot.Error(ex);
                }
                finally
                {
                    Progress = null;
                }
            }
        }

        #region even handling

        [PublishedMethod(InvokeIn.UI)]
        public async Task ToDoSync_Pushed()
        {
            try
            {
                await todoSync.PullAsync(Host);
            }
            catch (Exception ex)
            {
                if (ex.isProjectDeleted())
                {
                    await Host.Invoke<SeltevelDesktop_ProjectDeleted>(m => m.Invoke(aos.CurrentProjectPath, true));
                }
                aot.Warn("ToDoSync_Pushed DoRefresh problem", ex);
            }
        }

        [PublishedMethod(InvokeIn.Seltevel | InvokeIn.UI)]
        public void ToDoSync_Pulled(string todoIdentifier)
        {
            try
            {
                _ = Task.Run(async () =>
                {
                    try
                    {
                        await DoRefresh();
                    }
                    catch (Exception ex)
                    {
                        aot.Warn("ToDoSync_Pulled DoRefresh problem", ex);
                        IsLoading = false;
                    }
                });
            }
            catch (Exception ex)
            {
                aot.Warn("ToDoSync_Pulled DoRefresh problem", ex);
            }
        }

        [PublishedMethod(default(InvokeIn))]
        public void ToDoSync_PrePull()
        {
            try
            {
                oldTodoList = new List<Todo>();
                using (var store = new Storage(aos.CurrentProjectPath))
                {
                    foreach (var todo in store.Todos.Where(tt => tt.Type == "Survey").OrderByDescending(todo => todo.Created))
                    {
                        oldTodoList.Add(todo);
                    }
                }
            }
            catch (Exception ex)
            {
                aot.Warn("ToDoSync_PrePull load old jobs problem", ex);
            }
        }

        [PublishedMethod(InvokeIn.UI)]
        public async Task ProjectSetup_TemplateListChanged()
        {
            try
            {
                await LoadProjectTemplates();
            }
            catch (Exception ex)
            {
                aot.Error("Problem reloading project templates", ex);
            }
        }

        #endregion

        public List<string> UserFilterOptionKeys => userFilterOptionKeys;

        public string UserFilter
        {
            get => userFilter;
            set
            {
                if (SetValue(ref userFilter, value))
                {
                    if (jobListItems != null)
                    {
                        using (var storage = new Storage(aos.CurrentProjectPath))
                        {
                            jobListItems.ForEach(item => item.UpdateVisibility(searchText, IsVisibleToCurrentUser(item.Job, storage)));
                        }
                    }

                    if (ListItems != null)
                    {
                        ListItems.Refresh();
                    }
                }
            }
        }

        /// <summary>
        /// Names in descriptor order, so "All" is always the first option.
        /// </summary>
        public List<string> GroupingOptions => groupDescriptors.Select(descriptor => descriptor.Name).ToList();
        private string groupingBy = string.Empty;
        /// <summary>
        /// Null means the list is shown flat, and the flag is checked wherever Items is rebuilt.
        /// </summary>
        private List<JobListGroup> groupedItems = new List<JobListGroup>();
        private List<Todo> oldTodoList = new List<Todo>();

        public string GroupingBy
        {
            get => groupingBy;
            set
            {
                SetValue(ref groupingBy, value);
                // Regenerate the groups
                _ = Task.Run(async () =>
                {
                    await DoRefresh();
                });
            }
        }

        protected override async Task DoProjectSelected()
        {
            IsLoading = true;
            try
            {
                await LoadProjectTemplates();
                SearchText = string.Empty;
                if (CurrentProject != null && !string.IsNullOrEmpty(aos.CurrentProjectPath))
                {
                    using (var store = new Storage(aos.CurrentProjectPath))
                    {
                        var project = store.Project.Get();
                        await jobServiceClient.SyncAllJobs(jobServiceClient.GetProjectTrnId(project.Identifier, project.Location));
                    }
                    await todoSync.PullAsync(Host);
                }
            }
            catch (Exception ex)
            {
                aot.Error("Jobs list failed to handle project selection", ex);
            }
            finally
            {
                IsLoading = false;
            }
        }

        protected override void Initialize()
        {
            base.Initialize();

            IsLoading = true;

            // Initialization can occur when loading the project or changing tabs, so the Seltevel todo
            // list might need to be updated.
            _ = Task.Run(async () =>
            {
                await DoInit()
                    .ContinueWith(t =>
                    {
                        t.LogErrors(aot, $"{nameof(JobsListViewModel)}.{nameof(Initialize)} fault");

                        IsLoading = false;
                    });
            });
        }

        private async Task DoInit()
        {
            await LoadProjectTemplates();

            await todoSync?.PullAsync(Host);
        }

        private async Task DoRefresh()
        {
            await LoadJobItems();
            GroupJobItems();
            try
            {
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    if (groupedItems == null)
                    {
                        ListItems.Items = GetNonGroupListItems();
                    }
                    else
                    {
                        ListItems.Items = GetGroupListItems();
                    }
                    ListItems.Refresh();
                });
            }
            catch (Exception ex)
            {
                aot.Error("Unable to refresh job list", ex);
            }
            finally
            {

                RaisePropertyChanged(nameof(HasJobs));
                IsLoading = false;
            }
        }

        internal async Task LoadJobItems()
        {
            IsLoading = true;

            // In Edit / Review, we can't guarantee the project is synchronized and it's easy to ensure.
            await projectSynchronizer.PullProjectAsync(Host, aos.CurrentProjectPath, CancellationToken.None).ConfigureAwait(false);

            Project project;
            using (var store = new Storage(aos.CurrentProjectPath))
            {
                project = store.Project.Get();
            }

            var todoItems = new List<JobListItem>();

            var jobItemResopnes = await jobServiceClient.GetJobsList(
                jobServiceClient.GetProjectTrnId(project.Identifier, project.Location));

            if (CurrentProject != null && !string.IsNullOrEmpty(aos.CurrentProjectPath))
            {
                using (var storage = new Storage(aos.CurrentProjectPath))
                {
                    Project storeProject = storage.Project.Get();

                    foreach (var item in jobItemResopnes)
                    {
                        JobUIItem jobUIItem = new JobUIItem(item);
                        JobListItem jobListItem = new JobListItem(jobUIItem, item);
                        jobListItem.UserHasFullAccess = UserHasWriteAccess(jobListItem);
                        if (ValidateRestrictTodo(jobUIItem, storeProject.Settings.TodosAreRestricted, storage))
                        {
                            var visible = IsVisibleToCurrentUser(jobUIItem, storage);
                            jobListItem.UpdateVisibility(searchText, visible);
                            todoItems.Add(jobListItem);
                        }
                    }

                }
            }

            // The list is swapped as a whole, so enumerations already in progress keep iterating
            // the old list.
            jobListItems = todoItems;
        }

        private bool ValidateRestrictTodo(JobUIItem todo, bool? todosAreRestricted, Storage storage)
        {
            if (todosAreRestricted != null && (bool) todosAreRestricted)
            {
                return IsAdminUser || todo.CreatedBy.ConnectUserId == storage.CurrentUserIdentifier || storage.Persons.Get(storage.CurrentUserIdentifier).IsAssignee(todo.Assignees);
            }
            return true;
        }

        internal void GroupJobItems()
        {
            groupedItems = CreateGroups(jobListItems);
        }

        private bool IsVisibleToCurrentUser(JobUIItem todo, Storage storage)
        {
            return (UserFilter == UserFilterAll)
                            || (UserFilter == UserFilterCreated
                                && todo.CreatedBy.ConnectUserId == storage.CurrentUserIdentifier)
                            || (UserFilter == UserFilterAssigned
                                && todo.Assignees.Any(i => i.ConnectUserId == storage.CurrentUserIdentifier));
        }

        private List<JobListGroup> CreateGroups(List<JobListItem> items)
        {
            var keyValueSelector = GetKeyValueSelector(groupingBy);
            var valueSelector = GetValueSelector(groupingBy);

            if (keyValueSelector != null)
            {
                // A direction of null counts as ascending here. For example, grouping by status
                // while the status column sorts descending reverses the group order.
                IOrderedEnumerable<IGrouping<string, JobListItem>> groups = groupingBy == currentSorter.Name && currentSorter.IsSortingByAscending == false ?
                    items.GroupBy(keyValueSelector).OrderByDescending(item => item.Key) :
                    items.GroupBy(keyValueSelector).OrderBy(item => item.Key);

                var result = groups.Select(group => new JobListGroup
                {
                    Key = valueSelector(group.First()),
                    Jobs = group
                }).ToList();

                // Save expanded state of previous list
                result.ForEach(item =>
                {
                    // Expanded state is matched by display label, so groups that are new or
                    // renamed start collapsed.
                    var previousGroup = groupedItems == null ? null : groupedItems.FirstOrDefault(g => g.Key == item.Key);
                    item.IsExpanded = previousGroup != null && previousGroup.IsExpanded;
                });

                return result;
            }

            return null;
        }

        private Func<JobListItem, string> GetValueSelector(string key)
        {
            return groupDescriptors.First(descriptor => descriptor.Name == key).ValueSelector;
        }

        private Func<JobListItem, string> GetKeyValueSelector(string key)
        {
            return groupDescriptors.First(descriptor => descriptor.Name == key).KeyValueSelector;
        }

        private IEnumerable<object> GetNonGroupListItems()
        {
            // Row highlighting is not shown correctly when sorting by value as is.
            // Instead we need to use a temporary list for sorting.
            var tempList = new List<JobListItem>(jobListItems);
            tempList = currentSorter.IsSortingByAscending == true
                ? tempList.OrderBy(currentSorter.KeyValueSelector).ToList()
                : tempList.OrderByDescending(currentSorter.KeyValueSelector).ToList();

            foreach (var item in tempList)
            {
                if (item.Visible)
                {
                    yield return item;
                }
            }
        }

        private IEnumerable<object> GetGroupListItems()
        {
            foreach (var group in groupedItems)
            {
                if (group.Jobs.Any(item => item.Visible))
                {
                    yield return group;
                    if (group.IsExpanded)
                    {
                        // Row highlighting is not shown correctly when sorting by value as is.
                        // Instead we need to use a temporary list for sorting.
                        var tempList = currentSorter.IsSortingByAscending == true
                            ? group.Jobs.Where(item => item.Visible).OrderBy(currentSorter.KeyValueSelector).ToList()
                            : group.Jobs.Where(item => item.Visible).OrderByDescending(currentSorter.KeyValueSelector).ToList();

                        foreach (var itm in tempList)
                        {
                            yield return itm;
                        }
                    }
                }
            }
        }

        private async Task LoadProjectTemplates()
        {
            var items = new List<NewJobOption>();

            if (ProjectIsOpen)
            {
                using (var store = new Storage(aos.CurrentProjectPath))
                {
                    ConnectAttribute attr = await attributesClient.GetProjectAttributeAsync(SettingsData.JobTemplateFileTag);

                    if (!string.IsNullOrEmpty(attr?.Value))
                    {
                        foreach (var val in attr.Value.Split(','))
                        {
                            if (!string.IsNullOrEmpty(val))
                            {
                                LocalFile f = store.Files.Get(val);
                                if (f != null && f.GetStatus() != LocalFileStatus.Deleted)
                                {
                                    items.Add(new NewJobOption { Name = f.Name, Id = f.Id, Label = "New job from " + f.Name });
                                }
                            }
                        }
                    }
                }
            }

            items.Insert(0, new NewJobOption
            {
                Id = -1,
                Name = string.Empty,
                Label = "New job"
            });

            NewJobOptions = items.ToArray();
            // Raised by hand because NewJobOptions is an auto-property that raises no change
            // notification of its own.
            RaisePropertyChanged(nameof(NewJobOptions));
        }

        private async Task DoOpen(JobListItem item)
        {
            // 1. get the todo from store (if not there then fetch it and refresh UI)
            // 2. if todo is new and doesn't have a jxl attached then open job editor (editable mode)
            // 3. else open job review page
            var localTodo = await todoSync.PullAsync(Host, JobTodoConverter.GetTodoIdFromJobId(item.Job));
            var jobTodo = localTodo;

            // Both conditions must hold to edit. Otherwise the review view opens with the list
            // item, not the to-do.
            if (await JobIsEditable(jobTodo) && UserHasWriteAccess(jobTodo))
            {
                await fileSync.PullAsync(Host);

                var jobFileName = await GetJobFileName(jobTodo);
                // The JXL is looked up under the job file name plus ".jxl". Without one, the
                // editor opens with only the to-do.
                var jxlAttachment = GetAttachmentDescriptor(jobTodo, jobFileName + ".jxl");

                using (var store = new Storage(aos.CurrentProjectPath))
                {
                    if (jxlAttachment != null)
                    {
                        // Download the jxl file, if it doesn't exist locally
                        var jxl = store.Files.Get(jxlAttachment.LocalFile.Identifier);
                        var localPath = jxl?.GetContentPath();

                        // Pulls only when the store knows the file's local path and nothing is on
                        // disk there.
                        if (!string.IsNullOrEmpty(localPath) && !File.Exists(localPath))
                        {
                            using (var p = new Progress())
                            {
                                await todoSync.PullAttachmentsAsync(Host, jobTodo.Identifier, p, new[] { jxlAttachment.LocalFile.Id });
                            }
                        }
                    }
                }

                Host.Invoke<SeltevelDesktop_ChangeView>(m => m.Invoke(MainWindowViewModel.CreateJob, jobTodo));
            }
            else
            {
                Host.Invoke<SeltevelDesktop_ChangeView>(m => m.Invoke(MainWindowViewModel.ReviewJob, item));
            }
        }

        private async Task<bool> JobIsEditable(Todo jobTodo)
        {
            ConnectAttribute status = null;
            if (jobTodo != null)
            {
                status = await GetJobAttribute(jobTodo.Identifier, SettingsData.JobLatestDownload);
            }
            return jobTodo != null && jobTodo.Status == "NEW" && string.IsNullOrEmpty(status?.Value);
        }

        private bool JobIsEditable(JobListItem item)
        {

            return item.Job.Status == "NEW" && item.JobItemResponseState.RootDataFile == null;
        }

        /// <summary>
        /// Delegate types passed to Host.Invoke. Each fixes the parameter list of the call made
        /// through it.
        /// </summary>
        private delegate Task SeltevelDesktop_ChangeView(SeltevelView view, object parameter);

        private delegate Task SeltevelDesktop_ProjectDeleted(string projectPath, bool onException = false);

    }
}
