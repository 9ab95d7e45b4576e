/*
 * Dialog view model that collects invite rows from CSV files and invites them into the current
 * project. A file chosen in the picker or dropped onto the dialog is parsed into valid
 * InviteItems. These are merged into EmailList without repeating emails, and ClearCsvFile removes
 * the current file's emails again. InviteUsersAndClose gets a project client from the local
 * project, adds each row as a member and optionally to a group, and resolves newly created members
 * to their server copies. It then pulls the team and closes the window with the added members'
 * identifiers. IsLoading is true for the length of that call.
 */
using Seltevel.Common;
using Fusion;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Brimeto.Connect.Client;
using Brimeto.Connect.Client.Models;

namespace Seltevel.Team
{
    public class UserInviteCsvDialogViewModel : WindowViewModel
    {
        private readonly IApplicationState applicationState;
        private readonly IBrimetoConnectClient connectClient;
        private readonly ILogger log;
        private string csvFileName;
        private bool isLoading;
        /// <summary>
        /// Start folder for the file picker. It is updated after each successful browse.
        /// </summary>
        private string lastFolder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

        /// <summary>
        /// Signatures for Host.Invoke, whose lambda is given an instance of the delegate type and
        /// calls it with the arguments.
        /// </summary>
        private delegate void License_LimitReached(LicenseLimitType limitType);

        private delegate Task ProjectsFeature_PullTeam(string projectPath);

        [Obsolete("Used by the xaml designer, only")]
        public UserInviteCsvDialogViewModel()
            : this(null, null, null)
        {
            // Sample rows that give the designer something to display.
            EmailList.Add(new InviteItem(new[] { "admin@users.com", string.Empty, "ADMIN" }));
            EmailList.Add(new InviteItem(new[] { "user2@users.com", "Group 1", "USER" }));
            EmailList.Add(new InviteItem(new[] { "user3@users.com", "Group 2", "USER" }));

            csvFileName = "NonExistingFile.csv";
        }

        public UserInviteCsvDialogViewModel(
            IApplicationState applicationState,
            ILogger logger,
            IBrimetoConnectClient connectClient)
        {
            this.applicationState = applicationState;
            log = logger;
            this.connectClient = connectClient;
        }

        public ObservableCollection<InviteItem> EmailList { get; set; } = new ObservableCollection<InviteItem>();

        public string CsvFileName
        {
            get => csvFileName;
            set => SetValue<string>(ref csvFileName, value, "CsvFileName");
        }

        public bool IsLoading
        {
            get => isLoading;
            // Only InviteUsersAndClose changes this: it sets it before the first await and clears
            // it in finally.
            private set => SetValue<bool>(ref isLoading, value, "IsLoading");
        }

        [CommandHandler]
        public async Task InviteUsersAndClose()
        {
            try
            {
                IsLoading = true;
                List<Person> addedMembers = new List<Person>();

                // Local storage is read only for the project's identifier and location. These go
                // into a client Project so a project client can be obtained, and the storage is
                // disposed at the end of the using block.
                using (Brimeto.Connect.Data.Storage storage = new Brimeto.Connect.Data.Storage(this.applicationState.CurrentProjectPath, null))
                {
                    Brimeto.Connect.Data.Models.Project project = storage.Project.Get();
                    IBrimetoConnectClient brimetoConnectClient = this.connectClient;
                    Project project2 = new Project();
                    project2.Identifier = project.Identifier;
                    project2.Location = project.Location;
                    IProjectClient projectClient = await brimetoConnectClient.GetProjectClientAsync(project2);
                    // Groups are fetched once so that each row's group lookup is done in memory.
                    IQueryResult<Group> allGroups = await projectClient.Groups.GetAllAsync();
                    addedMembers = await IncludeMembersInProject(projectClient, allGroups, EmailList);
                    // Members returned with an empty Identifier are treated as newly created and
                    // are swapped for their server copies.
                    List<Person> completelyNewMembers = addedMembers.Where(member => string.IsNullOrEmpty(member.Identifier)).ToList();
                    if (completelyNewMembers.Any())
                    {
                       IEnumerable<Person> pulledMembers = await projectClient.Members.GetAllAsync();
                        var pulledMembersFromView = pulledMembers.ToList();
                        var updatedCompletelyNewMembers = completelyNewMembers.Select(newMember => pulledMembersFromView.FirstOrDefault(item => item.Email.Equals(newMember.Email, StringComparison.InvariantCultureIgnoreCase)))
                            .Where(updatedNewMember => updatedNewMember != null && !string.IsNullOrEmpty(updatedNewMember.Identifier))
                            .ToList();

                        completelyNewMembers.ForEach(item => addedMembers.Remove(item));
                        addedMembers.AddRange(updatedCompletelyNewMembers);
                    }

                    if (addedMembers.Any())
                    {
                        // The team is pulled only when at least one added member remains.
                        await this.Host.Invoke<ProjectsFeature_PullTeam>(m => m(this.applicationState.CurrentProjectPath));
                    }

                    // Close runs on the UI thread and receives the identifiers. The failure path
                    // closes with null instead.
                    Application.Current.Dispatcher.Invoke(() => this.Window.Close(addedMembers.Select(mm => mm.Identifier)));
                }
            }
            catch (Exception ex)
            {
                this.log.Error("User invitation failed", ex);
                // This also catches service errors rethrown by IncludeMembersInProject, and shows
                // a single generic dialog.
                this.Host.UI.ShowMessageDialog("User invitation failed.", null, "Geometry.Alert", new[] { "TC.Common.Close" }, null, null);
                Application.Current.Dispatcher.Invoke(() => this.Window.Close(null));
            }
            finally
            {
                IsLoading = false;
            }
        }

        /// <summary>
        /// Adds each row as a member with its role and, when its group name matches, adds the
        /// member to that group. It returns the members the service handed back.
        /// </summary>
        private async Task<List<Person>> IncludeMembersInProject(IProjectClient projectClient, IQueryResult<Group> allGroups, ObservableCollection<InviteItem> emailList)
        {
            List<Person> addedMembers = new List<Person>();

            foreach (InviteItem item in EmailList)
            {
                try
                {
                    var member = await projectClient.Members.AddAsync(item.Email, item.Role, CancellationToken.None, true);
                    if (member != null)
                    {
                        addedMembers.Add(member);
                        // Group names match case-insensitively. A row whose group is empty or
                        // matches no group is still added, just without a group.
                        Group @group = allGroups.FirstOrDefault(x => item.Group != null && x.Name != null && x.Name.ToLowerInvariant() == item.Group.ToLowerInvariant());
                        if (@group != null)
                        {
                            await projectClient.Groups.AddUsersAsync(@group.Identifier, member);
                        }
                    }
                }
                catch (InvalidServiceOperationException e)
                {
                    // At the license limit the host is notified and the loop stops. Later rows are
                    // skipped, while members already added are still returned.
                    if ("UNAUTHORIZED_LICENSE" == e.ErrorCode)
                    {
                        this.Host.Invoke<License_LimitReached>(m => m(LicenseLimitType.USER));
                        break;
                    }
                    else if (e.ErrorCode.Equals("USER_ACTIVE_IN_PROJECT", StringComparison.InvariantCultureIgnoreCase))
                    {
                        // Someone already active in the project is skipped and not included in the
                        // result.
                        continue;
                    }

                    // Any other service error aborts the whole loop and reaches the catch in
                    // InviteUsersAndClose.
                    throw;
                }
                catch (Exception ex)
                {
                    // Other exceptions affect only this row: the user sees a dialog naming the
                    // email, and the loop moves on to the next row.
                    this.log.Error($"User invitation failed", ex);
                    this.Host.UI.ShowMessageDialog("User invitation failed for " + item.Email, null, "Geometry.Alert", new[] { "TC.Common.Close" }, null, null);
                }
            }

            return addedMembers;
        }

        [CommandHandler]
        public void BrowseCsvFile()
        {
            try
            {
                // FirstOrDefault yields null when nothing is picked, which leaves the list
                // unchanged.
                CsvFileName = this.Host.UI.ShowOpenFilePickerDialog("Choose csv file",
                    this.lastFolder,
                    null,
                    false,
                    new FileType("Csv", "csv")).FirstOrDefault();
            }
            catch (Exception e)
            {
                this.log.Error("Failed to open file picker dialog", e);
                // The error dialog is shown through the dispatcher so that it appears on the UI
                // thread.
                Application.Current.Dispatcher.Invoke(() => this.Host.UI.ShowMessageDialog("There was an unexpected problem with the File Open dialog. Please try again. If the problem persists, try drag and drop.", "File Open Dialog Error", "Geometry.Alert", null, null, null));
            }

            // This runs whenever CsvFileName is non-empty after the try, which includes its
            // previous value if the picker threw.
            if (!string.IsNullOrEmpty(CsvFileName))
            {
                this.lastFolder = Path.GetFullPath(CsvFileName);
                IEnumerable<InviteItem> newOnes = ParseEmailList(CsvFileName);
                AddNewEmails(newOnes);
            }
        }

        private IEnumerable<InviteItem> ParseEmailList(string csvPath)
        {
            List<InviteItem> emailList = new List<InviteItem>();
            List<InviteItem> validEmailList = null;

            // Reads from CsvFileName. The reader is closed in finally even when reading throws,
            // and the exception then reaches the caller.
            StreamReader sr = new StreamReader(CsvFileName);
            try
            {
                while (!sr.EndOfStream)
                {
                    var line = sr.ReadLine();
                    line = line?.Trim();
                    // Lines are split on every comma, with no handling of quoted fields. A blank
                    // line becomes a single empty email, which IsValid then judges.
                    emailList.Add(new InviteItem(line?.Split(',')));
                }

                // Invalid rows are counted and dropped. For example, 10 lines with 2 failing
                // produce a message about 2 invalid addresses and return 8 rows.
                validEmailList = emailList.FindAll(x => x.IsValid);

                if ((emailList.Count - validEmailList.Count) != 0)
                {
                   this.Host.UI.ShowMessageDialog($"File contains {emailList.Count - validEmailList.Count} invalid email addresses.", null, "Geometry.Alert", new[] { "TC.Common.Close" }, null, null);
                }
            }
            finally
            {
                sr.Close();
            }

            return validEmailList;
        }

        private void AddNewEmails(IEnumerable<InviteItem> newOnes)
        {
            if (newOnes == null || !newOnes.Any())
            {
                return;
            }

            // Keeps only rows whose email, compared case-insensitively, is not already in
            // EmailList, so re-reading the same file adds nothing.
            IEnumerable<InviteItem> notExisting = newOnes.Where(pp => !EmailList.Any(u => u.Email.Equals(pp.Email, StringComparison.InvariantCultureIgnoreCase)));
            if (notExisting.Any())
            {
                EmailList.AddRange(notExisting);
            }
        }

        [CommandHandler]
        public void ClearCsvFile()
        {
            // The current file is re-parsed to learn its emails, and the file name is then
            // cleared. Matching is by email, so any row with one of those emails is removed,
            // whatever file it came from.
            IEnumerable<InviteItem> emailsFromFile = ParseEmailList(CsvFileName);
            this.CsvFileName = string.Empty;
            if (emailsFromFile != null && emailsFromFile.Any())
            {
                emailsFromFile.ForEach(d =>
                {
                    InviteItem item = EmailList.SingleOrDefault(items => items.Email.Equals(d.Email, StringComparison.InvariantCultureIgnoreCase));
                    if (item != null)
                    {
                        EmailList.Remove(item);
                    }
                });
            }
        }

        public DragDropEffects DoDragOver(DragEventArgs dragEventArgs)
        {
            IEnumerable<string> dragFileList = ((DataObject)dragEventArgs?.Data).GetFileDropList().Cast<string>();
            var result = dragFileList.Where(item =>
            {
                string fileExtension = Path.GetExtension(item);
                // Copy is offered only when exactly one file is dragged and its extension is .csv
                // in any case. Two CSV files, for example, give None.
                return fileExtension != null
                       && this.IsCorrectFileType(fileExtension, ".csv")
                       && dragFileList.Count() <= 1;
            });

            return result.Any() ? DragDropEffects.Copy : DragDropEffects.None;
        }

        public void DoDrop(object sender, DragEventArgs dragEventArgs)
        {
            IEnumerable<string> dragFileList = ((DataObject)dragEventArgs?.Data).GetFileDropList().Cast<string>();

            // Drop accepts several files but uses only the first CSV among them, merging its rows
            // as BrowseCsvFile does.
            IEnumerable<string> filesToProccess = dragFileList.Where(item => this.IsCorrectFileType(Path.GetExtension(item), ".csv"));

            if (filesToProccess.Any())
            {
                CsvFileName = filesToProccess.FirstOrDefault();
                IEnumerable<InviteItem> newOnes = ParseEmailList(CsvFileName);
                AddNewEmails(newOnes);
            }
        }

        /// <summary>
        /// validExtensions is a comma-separated list including the dots, and both sides are
        /// lowercased. For example, ".CSV" checked against ".csv" gives true, and an empty list
        /// gives false.
        /// </summary>
        private bool IsCorrectFileType(string extension, string validExtensions)
        {
            if (string.IsNullOrEmpty(validExtensions))
            {
                return false;
            }

            string[] allowedTypes = validExtensions.ToLowerInvariant().Split(',');

            return allowedTypes.Contains(extension.ToLowerInvariant());
        }
    }
}
