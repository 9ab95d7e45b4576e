/*
 * Checks a file newly attached to a project or job before upload, upgrading or exporting old job
 * files through the converter clients and settling name clashes with reserved names, with
 * same-named files already in the receiving or other selector, and with files stored against open
 * survey jobs. AddWithConflictResolution is the entry point: it adds the file to the receiving
 * selector, upgrades and optionally exports it, then runs the reserved-name check and the
 * duplicate checks in that order, stopping at the first kind of clash found. Clashes are settled
 * by dialogs on the UI dispatcher, or by fixed answers when silent, which remove, replace, relink
 * or flag the attachment for renaming. A semaphore makes each add and each later rename check run
 * one at a time, and a rename made after a clash is rechecked through the attachment's
 * PropertyChanged event. Host and ProjectFileAttachmentSelector must be set before any add.
 */
using Seltevel.Common;
using Seltevel.ConnectAPI;
using Seltevel.OtherAPIs;
using Seltevel.Utils;
using Fusion;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Xml.Linq;
using Brimeto.Connect.Data;
using Brimeto.Connect.Data.Models;

namespace Seltevel.Attachments
{
    /// <summary>
    /// Holds the converter clients, the file synchronizer and the selectors shared by every add,
    /// and owns the semaphore that Dispose releases.
    /// </summary>
    public class FileConflictResolver : IFileConflictResolver, IDisposable
    {
        #region Properties

        /// <summary>
        /// Extensions treated as native job files: they are the ones sent to the remote exporter
        /// and checked with the local converter for upgrade, while ".jxl" is handled separately as
        /// XML.
        /// </summary>
        private readonly string[] exportableExtensions = new string[] { ".job", ".jot" };

        private readonly ILogger log;
        private readonly IApplicationState applicationState;
        private readonly ILocalJobConverterClient localJobConverterClient;
        private readonly IRemoteJobConverterClient remoteJobConverterClient;
        private readonly IFileSynchronizer fileSync;
        /// <summary>
        /// Set once Dispose has run, so the semaphore is disposed only once.
        /// </summary>
        private bool disposedValue;

        /// <summary>
        /// Supplies the UI used for dialogs and is passed to the synchronizer;
        /// AddWithConflictResolution throws InvalidOperationException while it is null.
        /// </summary>
        public IHost Host { get; set; }
        /// <summary>
        /// Optional; every use is null-checked, and when it is null a file that would be linked to
        /// jobs gets IsLinked left null instead of true.
        /// </summary>
        public IFileAttachmentSelector JobFileAttachmentSelector { get; set; }
        /// <summary>
        /// Required; shared project files are added here, and it is searched for name clashes.
        /// </summary>
        public IFileAttachmentSelector ProjectFileAttachmentSelector { get; set; }

        #endregion

        #region IFileConflictResolver

        /// <summary>
        /// Only stores the dependencies; Host and the selectors are assigned afterwards through the
        /// properties.
        /// </summary>
        public FileConflictResolver(ILogger logger, IApplicationState applicationState, IFileSynchronizer fileSync, 
            ILocalJobConverterClient localJobConverterClient, IRemoteJobConverterClient remoteJobConverterClient)
        {
            log = logger;
            this.applicationState = applicationState;
            this.fileSync = fileSync;
            this.localJobConverterClient = localJobConverterClient;
            this.remoteJobConverterClient = remoteJobConverterClient;
        }

        /// <summary>
        /// Count of one, so only one add or rename check runs at a time; each WaitAsync is paired
        /// with a Release in a ContinueWith, which runs whether the work succeeded or threw.
        /// </summary>
        private SemaphoreSlim addMutex = new SemaphoreSlim(1);


        /// <summary>
        /// An attachment has been added to the project so check for problems before uploading.
        /// </summary>
        /// <param name="fileAttachment">Added attachment.</param>
        /// <param name="receivingSelector">The selector being updated.</param>
        /// <returns>
        ///  jobFileId -> List of attachmentIDs
        /// </returns>
        public async Task<Dictionary<long, List<long>>> AddWithConflictResolution(FileAttachment fileAttachment, IFileAttachmentSelector receivingSelector, bool silent = false, bool exportJobs = false)
        {
            // These checks run before any work, so a misconfigured resolver fails without touching
            // the selector.
            if (Host == null)
            {
                throw new InvalidOperationException("Initialize the IHost");
            }
            if (ProjectFileAttachmentSelector == null)
            {
                throw new InvalidOperationException("Initialize the ProjectFileAttachmentSelector (JobFileAttachmentSelector is optional)");
            }
            // Progress is shown on the attachment while it is processed and cleared in the
            // continuation.
            fileAttachment.Progress = new Progress();
            // The work runs on a pool thread so the upload and conversion calls don't block the
            // UI; selector changes and dialogs inside are marshalled back with Dispatcher.Invoke.
            var result = await Task.Run(async () =>
            {
                await this.addMutex.WaitAsync();

                Dictionary<long, List<long>> linkReferenceRoles = new Dictionary<long, List<long>>();

                // Added before any check, so "Discard" or same-content answers undo the add by
                // removing it, and DuplicatesInSelector skips this very attachment by equality.
                Application.Current.Dispatcher.Invoke(() => receivingSelector.TrustedAdd(fileAttachment));

                // Upgrade runs first so that any export below works from the upgraded file.
                await ValidateJobUpgrade(fileAttachment);

                // Exports to .jxl only when asked and only for .job or .jot files; the attachment
                // switches to the exported copy only when a new file was actually written.
                if (exportJobs && exportableExtensions.Any(xx => xx.Equals(fileAttachment.Extension, StringComparison.InvariantCultureIgnoreCase)))
                {
                    string exportedJxl = await ExportJob(fileAttachment.Path);
                    if (!fileAttachment.Path.Equals(exportedJxl, StringComparison.InvariantCultureIgnoreCase) && File.Exists(exportedJxl))
                    {
                        fileAttachment.Replace(exportedJxl);
                    }
                }

                // Internal naming conflict
                if (IsUsingReservedName(fileAttachment))
                {
                    // Reserved names skip the duplicate checks entirely; the user must rename
                    // first, and the rename handler then runs the name check.
                    HandleReserverdNameFile(fileAttachment, silent);
                }
                else
                {
                    // external naming conflict
                    linkReferenceRoles = IndicateDuplicateInSelector(fileAttachment, receivingSelector, silent);
                }

                // Renaming is set by a reserved-name or "Rename" answer; subscribing here makes
                // each later Name change go through HandleNameChanged.
                if (fileAttachment.Renaming)
                {
                    fileAttachment.PropertyChanged += FileAttachment_PropertyChanged;
                }

                return linkReferenceRoles;
            }).ContinueWith((t) =>
            {
                // Runs even when the work threw: it logs, clears progress and releases the
                // semaphore, then reading t.Result rethrows any fault to the caller as an
                // AggregateException.
                t.LogErrors(log, "Problem resolving conflict");
                fileAttachment.Progress = null;
                addMutex.Release();
                return t.Result;
            });

            return result;
        }

        /// <summary>
        /// Silent mode renames without asking by appending "My", so a name "abc" becomes "abcMy";
        /// otherwise the user is told and the attachment is flagged for renaming.
        /// </summary>
        private void HandleReserverdNameFile(FileAttachment fileAttachment, bool silent)
        {
            if (silent)
            {
                fileAttachment.Name += "My";
            }
            else
            {
                ShowReservedNameMessage(fileAttachment);
                fileAttachment.Renaming = true;
            }
        }

        /// <summary>
        /// Swaps the attachment to the upgraded copy only when UpgradeJob returned a different path
        /// that exists, since UpgradeJob returns the original path on any failure.
        /// </summary>
        private async Task ValidateJobUpgrade(FileAttachment fileAttachment)
        {
            if (JobNeedsUpgrade(fileAttachment))
            {
                string updatedAttachmentPath = await UpgradeJob(fileAttachment.Path);
                if (!fileAttachment.Path.Equals(updatedAttachmentPath, StringComparison.InvariantCultureIgnoreCase) && File.Exists(updatedAttachmentPath))
                {
                    fileAttachment.Replace(updatedAttachmentPath);
                }
            }
        }

        /// <summary>
        /// Checks three places in order and stops at the first with a clash: the receiving
        /// selector, then files stored against open survey jobs, then the other selector. Only the
        /// stored-job path can return anything but an empty dictionary, and there a "Rename" answer
        /// yields null.
        /// </summary>
        private Dictionary<long, List<long>> IndicateDuplicateInSelector(FileAttachment fileAttachment, IFileAttachmentSelector receivingSelector, bool silent)
        {
            Dictionary<long, List<long>> result = new Dictionary<long, List<long>>();

            IEnumerable<FileAttachment> duplicatesInReceivingSelector = DuplicatesInSelector(fileAttachment, receivingSelector);
            if (duplicatesInReceivingSelector.Any())
            {
                // Each same-named file other than this one is resolved in turn, each possibly
                // showing its own dialog.
                duplicatesInReceivingSelector.ForEach(dupe => ResolveDuplicateInSelector(fileAttachment, dupe, receivingSelector, silent));
            }
            else
            {
                IEnumerable<FileAttachment> duplicatesInJobAttachments = DuplicatesInJobAttachments(fileAttachment);
                if (duplicatesInJobAttachments.Any())
                {
                    duplicatesInJobAttachments.ForEach(dupe => result = ResolveDuplicateInJobAttachments(fileAttachment, dupe, silent));
                }
                else
                {
                    IndicateDuplicateInOtherSelector(fileAttachment, receivingSelector, silent);
                }
            }
            return result;
        }

        private void IndicateDuplicateInOtherSelector(FileAttachment fileAttachment, IFileAttachmentSelector receivingSelector, bool silent)
        {
            // The other selector is the project one when receiving into the job selector,
            // otherwise the job one; with no job selector set, this check is skipped.
            IFileAttachmentSelector otherSelector = receivingSelector == JobFileAttachmentSelector ? ProjectFileAttachmentSelector : JobFileAttachmentSelector;
            if (otherSelector != null)
            {
                IEnumerable<FileAttachment> duplicatesInOtherSelector = DuplicatesInSelector(fileAttachment, otherSelector);
                if (duplicatesInOtherSelector.Any())
                {
                    duplicatesInOtherSelector.ForEach(dupe => ResolveDuplicateInOtherSelector(fileAttachment, dupe, silent));
                }
            }
        }

        private void FileAttachment_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only Name changes matter; other property notifications from the attachment are
            // ignored.
            if (e.PropertyName == nameof(FileAttachment.Name))
            {
                HandleNameChanged(sender as FileAttachment);
            }
        }

        #endregion

        #region Internal Naming Collision

        /// <summary>
        /// Only new attachments (Id 0) can clash with a reserved name; the name is lowercased with
        /// invariant rules before the lookup.
        /// </summary>
        private bool IsUsingReservedName(FileAttachment fileAttachment)
        {
            return fileAttachment.Id == 0 && Config.ReservedFileNames.Contains(fileAttachment.Name.ToLowerInvariant());
        }

        /// <summary>
        /// The blocking Invoke keeps the pool thread waiting until the user closes the dialog; the
        /// button result is not used.
        /// </summary>
        private void ShowReservedNameMessage(FileAttachment fileAttachment)
        {
            string message = $"The name '{fileAttachment.Name}' is reserved for internal use.\r\n\r\nPlease rename this attachment.";
            Application.Current.Dispatcher.Invoke(() =>
            {
                return Host.UI.ShowMessageDialog(message, "Reserved Name", "Geometry.Alert", new string[] { "Ok" }, "Ok", null);
            });
        }

        #endregion

        #region Job Upgrade

        /// <summary>
        /// Only new, non-empty files that exist on disk are checked. A .job or .jot needs upgrading
        /// when the local converter reads it and reports type GSJob with a minimal supported
        /// version below 400; a .jxl needs it when the version attribute of its JOBFile root is
        /// below 6.0, so "5.9" gives true and "6.0" false. Any other extension never needs
        /// upgrading.
        /// </summary>
        private bool JobNeedsUpgrade(FileAttachment attachment)
        {
            if (attachment.Id == 0
                && attachment.FileSize > 0
                && File.Exists(attachment.Path)
                )
            {
                if (exportableExtensions.Any(xx => xx.Equals(attachment.Extension, StringComparison.InvariantCultureIgnoreCase)))
                {
                    string type;
                    short minimalSupportedVersion;
                    return localJobConverterClient.GetInfo(attachment.Path, out type, out minimalSupportedVersion)
                        && type.Equals("GSJob", StringComparison.InvariantCultureIgnoreCase)
                        && minimalSupportedVersion < 400;
                }
                else if (attachment.Extension.Equals(".jxl", StringComparison.InvariantCultureIgnoreCase))
                {
                    XDocument doc = XDocumentHelper.LoadUsingStream(attachment.Path);
                    // Invariant culture makes "5.9" parse the same under any user locale; a
                    // missing root element or version attribute throws here and faults the whole
                    // add.
                    double v = double.Parse(doc.Element("JOBFile").Attribute("version").Value, CultureInfo.InvariantCulture);
                    return v < 6.0;
                }
            }
            return false;
        }

        /// <summary>
        /// Converts a .jxl to a job file at the given minimal version through the remote converter,
        /// then exports that job back to .jxl. The temporary job file is deleted only when export
        /// produced a separate file; if export failed, the temporary job path is returned instead.
        /// An empty string means the upload or conversion failed.
        /// </summary>
        private async Task<string> ConvertJxlToJob(string attachmentPath, short minimalSupportedVersion)
        {
            Guid? jobfileid = await remoteJobConverterClient.UploadFileAsync(attachmentPath);
            if (jobfileid.HasValue)
            {
                // A fresh GUID name in the app data folder keeps repeated conversions from
                // overwriting each other.
                string tempJobFilePath = Path.Combine(applicationState.AppDataFolder, Guid.NewGuid().ToString() + ".job");
                if (await remoteJobConverterClient.ConvertToJob(jobfileid.Value, minimalSupportedVersion, tempJobFilePath))
                {
                    string exportPath = await ExportJob(tempJobFilePath);
                    if (exportPath != tempJobFilePath)
                    {
                        File.Delete(tempJobFilePath);
                    }
                    return exportPath;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Returns a path to an upgraded copy targeting minimal version 400, or the input path when
        /// the extension isn't handled or any remote step fails, so callers detect success by
        /// comparing paths. A .jxl is upgraded by a round trip through a job file.
        /// </summary>
        private async Task<string> UpgradeJob(string attachmentPath)
        {
            string extension = Path.GetExtension(attachmentPath);
            if (exportableExtensions.Any(xx => xx.Equals(extension, StringComparison.InvariantCultureIgnoreCase)))
            {
                Guid? jobfileid = await remoteJobConverterClient.UploadFileAsync(attachmentPath);
                if (jobfileid.HasValue)
                {
                    // Keeps the original extension, so a .jot stays a .jot after upgrade.
                    string upgradePath = Path.Combine(applicationState.AppDataFolder, Guid.NewGuid().ToString() + extension);
                    if (await remoteJobConverterClient.UpgradeJobAsync(jobfileid.Value, 400, upgradePath) && File.Exists(upgradePath))
                    {
                        return upgradePath;
                    }
                }
            }
            else if (extension.Equals(".jxl", StringComparison.InvariantCultureIgnoreCase))
            {
                string jxlAsJobPath = await ConvertJxlToJob(attachmentPath, 400);
                if (!string.IsNullOrEmpty(jxlAsJobPath))
                {
                    return jxlAsJobPath;
                }
            }
            return attachmentPath;
        }

        /// <summary>
        /// Writes to a new GUID-named .jxl in the app data folder and returns that path, or the job
        /// path itself when export fails, so callers compare paths to tell success from failure.
        /// </summary>
        private async Task<string> ExportJob(string jobPath)
        {
            string exportPath = Path.Combine(applicationState.AppDataFolder, Guid.NewGuid().ToString() + ".jxl");
            if (await ExportJob(jobPath, exportPath) && File.Exists(exportPath))
            {
                return exportPath;
            }
            return jobPath;
        }

        /// <summary>
        /// Returns false without contacting the converter when the job file is missing, and false
        /// when the upload yields no id.
        /// </summary>
        private async Task<bool> ExportJob(string jobFilePath, string outputPath)
        {
            bool exportedOk = false;
            
            if (File.Exists(jobFilePath))
            {
                // ConfigureAwait(false) lets the rest of this method continue on any thread
                // instead of the captured context.
                Guid? jobFileID = await remoteJobConverterClient.UploadFileAsync(jobFilePath).ConfigureAwait(continueOnCapturedContext: false);
                if (jobFileID.HasValue)
                {
                    exportedOk = await remoteJobConverterClient.Export(jobFileID.Value, outputPath);
                }
            }
            return exportedOk;
        }

        #endregion Job Upgrade

        #region External Naming Collision

        /// <summary>
        /// Returns a snapshot array of files in the selector whose name matches, ignoring case,
        /// excluding the attachment itself; existing attachments (non-zero Id) never count as
        /// duplicates. The array keeps later Remove calls on the selector from changing the
        /// sequence being walked.
        /// </summary>
        private IEnumerable<FileAttachment> DuplicatesInSelector(FileAttachment fileAttachment, IFileAttachmentSelector selector)
        {
            if (fileAttachment.Id == 0)
            {
                //There are files with the same name in the selector that are not this new file.
                IEnumerable<FileAttachment> dupes = selector.Files.Where(ff => ff.Name.Equals(fileAttachment.Name, StringComparison.InvariantCultureIgnoreCase) && !ff.Equals(fileAttachment)).ToArray();
                return dupes;
            }
            return Array.Empty<FileAttachment>();
        }

        /// <summary>
        /// Hashes are compared ignoring case: the same content means the new copy is simply
        /// removed. Different content asks Overwrite, Discard or Rename, and silent mode always
        /// overwrites.
        /// </summary>
        private void ResolveDuplicateInSelector(FileAttachment newFile, FileAttachment conflictingFile, IFileAttachmentSelector selector, bool silent)
        {
            bool sameContent = newFile.Hash.Equals(conflictingFile.Hash, StringComparison.InvariantCultureIgnoreCase);

            Application.Current.Dispatcher.Invoke(() =>
            {
                if (sameContent)
                {
                    // the exact content is already present - remove the duplicate
                    selector.Remove(newFile);
                }
                else
                {
                    // a different file has the same name as the new file
                    string ask = $"\r\nDo you wish to overwrite '{newFile.Name}'?\r\n\r\nThe existing file is {conflictingFile.FileSize} bytes.\r\nThis file is {newFile.FileSize} bytes.\r\n\r\nAlternatively, you may rename and keep the file.";
                    string decision = ShowCollisionMessageWindow(silent, "Overwrite", ask, new string[] { "Overwrite", "Discard", "Rename" }, "Replace");
                    if ("Rename".Equals(decision, StringComparison.InvariantCultureIgnoreCase))
                    {
                        newFile.Renaming = true;
                    }
                    else if ("Discard".Equals(decision, StringComparison.InvariantCultureIgnoreCase))
                    {
                        // Discarding keeps the existing entry but carries over the link state of
                        // the new one.
                        selector.Remove(newFile);
                        conflictingFile.IsLinked = newFile.IsLinked;
                    }
                    else if ("Overwrite".Equals(decision, StringComparison.InvariantCultureIgnoreCase))
                    {
                        // Overwriting removes the new entry and moves its path and flags onto the
                        // existing entry object, which keeps its place with the new content.
                        selector.Remove(newFile);
                        conflictingFile.IsTBCFile = newFile.IsTBCFile;
                        conflictingFile.Replace(newFile.Path);
                        conflictingFile.IsLinked = newFile.IsLinked;
                    }
                }
            });
        }

        /// <summary>
        /// Lazy iterator: the query runs and storage opens anew on each enumeration, and Any()
        /// stops after the first yielded file. Each match is reloaded from storage by id, its
        /// content pulled when absent locally, and wrapped as a FileAttachment. A file attached to
        /// several jobs is yielded once per job.
        /// </summary>
        private IEnumerable<FileAttachment> DuplicatesInJobAttachments(FileAttachment fileAttachment)
        {
            if (fileAttachment.Id == 0)
            {
                IEnumerable<LocalFile> storedFiles = GetStoredJobFiles()
                    .Where(ff => ff.Name.Equals(fileAttachment.Name, StringComparison.InvariantCultureIgnoreCase));
                // This storage handle loads each match by id and stays open until enumeration
                // finishes or is abandoned.
                using (var store = new Storage(applicationState.CurrentProjectPath))
                {
                    foreach (LocalFile sF in storedFiles)
                    {
                        LocalFile localFile = store.Files.Get(sF.Id);

                        // pull the file if content is not found in the local app data folder
                        PullFileIfMissing(fileAttachment, localFile);

                        yield return new FileAttachment(localFile);
                    }
                }
            }
        }

        private IEnumerable<LocalFile> GetStoredJobFiles()
        {
            List<LocalFile> localFiles = new List<LocalFile>();
            using (var store = new Storage(applicationState.CurrentProjectPath))
            {
                foreach (Todo job in store.Todos.Where(tt => tt.Type == "Survey" && !tt.IsDeleted && tt.Status != "CLOSED"))
                {
                    //All job files that have been shared as a project file OR are already stored as a job file.
                    IEnumerable<LocalFile> linkableLocalFiles = job.GetAttachedFiles(store).Where(aa => aa.State != EntityState.Deleted && aa.State != EntityState.DeSynchronized).Select(aa => aa.LocalFile);

                    //Only include job files that are already stored in the job (esp. including shared project files)
                    localFiles.AddRange(linkableLocalFiles.ToArray());
                }
            }

            return localFiles;
        }

        /// <summary>
        /// Assuming the FileAttachment has been added to the collection so user has accepted it on the project and can be reverted upon. 
        /// </summary>
        /// <param name="newFile"></param>
        /// <param name="conflictingAttachment"></param>
        private Dictionary<long, List<long>> ResolveDuplicateInJobAttachments(FileAttachment newFile, FileAttachment conflictingAttachment, bool silent)
        {
            // Same hash, compared ignoring case, offers linking the stored file as shared;
            // different content offers a rename or sharing one of the two versions. Returns null
            // when the answer unlinks nothing.
            Dictionary<long, List<long>> unlinks = null;
            if (newFile.Hash.Equals(conflictingAttachment.Hash, StringComparison.InvariantCultureIgnoreCase))
            {
                // same file content - user probably doesn't need to know
                unlinks = ConflictJobSameContent(newFile, silent, conflictingAttachment);
            }
            else
            {
                // same file name but different content
                unlinks = ConflictJobDifferentContent(newFile, silent, conflictingAttachment);
            }
            return unlinks;
        }

        /// <summary>
        /// Silent mode picks "Share This". "Share Existing" unlinks the stored file from jobs and
        /// adds it to the project selector unless a same-named project file is there. "Share This"
        /// also unlinks the stored file, then either moves the new content onto an existing
        /// same-named project file or adds the new file itself to the project selector.
        /// </summary>
        private Dictionary<long, List<long>> ConflictJobDifferentContent(FileAttachment newFile, bool silent, FileAttachment conflictingAttachment)
        {
            Dictionary<long, List<long>> unlinks = null;
            Application.Current.Dispatcher.Invoke(() =>
            {
                string ask = $"\r\nA file named '{newFile.Name}' already exists in the project.\r\n\r\nThe files have the same name, but different content.\r\nThe existing file is {conflictingAttachment.FileSize} bytes.\r\nThis file is {newFile.FileSize} bytes.\r\n\r\nRename this file to avoid file collisions on the controller.\r\nAlternatively, share all occurrences of the file as a project file.\r\nYou may:\r\n    - share the existing file, or\r\n    - share this file.";
                string decision = ShowCollisionMessageWindow(silent, "Share This", ask, new string[] { "Rename", "Share Existing", "Share This" }, "Rename");
                if ("Rename".Equals(decision, StringComparison.InvariantCultureIgnoreCase))
                {
                    newFile.Renaming = true;
                }
                else if ("Share Existing".Equals(decision, StringComparison.InvariantCultureIgnoreCase))
                {
                    unlinks = UnlinkFromJobs(conflictingAttachment);
                    // The returned flag is true when a job selector exists and null otherwise, and
                    // becomes the link state of the shared file.
                    conflictingAttachment.IsLinked = UnlinkConflictFileFromJobSelector(conflictingAttachmentID: conflictingAttachment.Id, newFile: newFile);
                    conflictingAttachment.CanUnlink = true;
                    // The name check avoids a second same-named entry in the project selector.
                    if (!this.ProjectFileAttachmentSelector.Files.Any(ff => ff.Name.Equals(conflictingAttachment.Name, StringComparison.InvariantCultureIgnoreCase)))
                    {
                        ProjectFileAttachmentSelector.TrustedAdd(conflictingAttachment);
                    }
                    
                }
                else if ("Share This".Equals(decision, StringComparison.InvariantCultureIgnoreCase))
                {
                    unlinks = UnlinkFromJobs(conflictingAttachment);
                    bool? isJobFileAttachmentSelector = UnlinkConflictFileFromJobSelector(conflictingAttachmentID: conflictingAttachment.Id, newFile: newFile);
                    FileAttachment existingInProject = ProjectFileAttachmentSelector.Files.FirstOrDefault(aa => aa.Name.Equals(newFile.Name, StringComparison.InvariantCultureIgnoreCase));
                    if (existingInProject != null)
                    {
                        existingInProject.Replace(newFile.Path);
                        existingInProject.IsLinked = isJobFileAttachmentSelector;
                    }
                    else
                    {
                        newFile.IsLinked = isJobFileAttachmentSelector;
                        newFile.CanUnlink = true;
                        ProjectFileAttachmentSelector.TrustedAdd(newFile);
                    }
                }
            });
            return unlinks;
        }

        /// <summary>
        /// Removes the conflicting id and the new file from the job selector only when newFile is
        /// given; with (0, null) it just reports whether a job selector exists. Returns true when
        /// one exists, null otherwise, which callers store as IsLinked.
        /// </summary>
        private bool? UnlinkConflictFileFromJobSelector(long conflictingAttachmentID = 0, FileAttachment newFile = null)
        {
            bool? result = null;
            if (JobFileAttachmentSelector != null)
            {
                if (newFile != null)
                {
                    JobFileAttachmentSelector.Remove(conflictingAttachmentID);
                    JobFileAttachmentSelector.Remove(newFile);
                }
                result = true;
            }
            return result;

        }

        /// <summary>
        /// Silent mode skips the dialog and returns the given answer as if that button were
        /// pressed, so it must match one of the option strings the caller checks. Callers run this
        /// inside Dispatcher.Invoke, so the dialog opens on the UI thread.
        /// </summary>
        private string ShowCollisionMessageWindow(bool silent, string silentMessage, string message, string[] options, string defaultButton)
        {
            if (silent)
            {
                return silentMessage;
            }
            return Host.UI.ShowMessageDialog(message, "File Collision", "Geometry.Alert", options, defaultButton, null);
        }

        /// <summary>
        /// Silent mode shares. Sharing unlinks the stored file from jobs, drops both entries from
        /// the job selector, marks the new file shared and unlinkable, and puts it in the project
        /// selector unless a same-named file is already there.
        /// </summary>
        private Dictionary<long, List<long>> ConflictJobSameContent(FileAttachment newFile, bool silent, FileAttachment conflictingAttachment)
        {
            Dictionary<long, List<long>> unlinks = null;
            Application.Current.Dispatcher.Invoke(() =>
            {
                string ask = $"\r\n'{newFile.Name}' already exists in the project.\r\n\r\nThe file can be linked as a shared project file." +
                        $"\r\nAlternatively, you may add this duplicate copy but it must be renamed to avoid file collisions on the controller.";

                string decision = ShowCollisionMessageWindow(silent, "Share", ask, new string[] { "Share", "Rename" }, "Share");
                if ("Rename".Equals(decision, StringComparison.InvariantCultureIgnoreCase))
                {
                    newFile.Renaming = true;
                }
                else if ("Share".Equals(decision, StringComparison.InvariantCultureIgnoreCase))
                {
                    unlinks = UnlinkFromJobs(conflictingAttachment);
                    this.JobFileAttachmentSelector?.Remove(conflictingAttachment.Id);
                    this.JobFileAttachmentSelector?.Remove(newFile);
                    // True when a job selector exists, otherwise null, matching what
                    // UnlinkConflictFileFromJobSelector returns.
                    newFile.IsLinked = JobFileAttachmentSelector != null ? true : (bool?)null;
                    newFile.CanUnlink = true;
                    newFile.IsSharedFile = true;

                    if (!ProjectFileAttachmentSelector.Files.Any(ff => ff.Name.Equals(newFile.Name, StringComparison.InvariantCultureIgnoreCase)))
                    {
                        ProjectFileAttachmentSelector.TrustedAdd(newFile);
                    }
                }
            });
            return unlinks;
        }

        /// <summary>
        /// Same split as for stored job files, but nothing is unlinked from jobs; only the
        /// selectors and attachments change.
        /// </summary>
        private void ResolveDuplicateInOtherSelector(FileAttachment newFile, FileAttachment conflictingFile, bool silent)
        {
            if (newFile.Hash.Equals(conflictingFile.Hash, StringComparison.InvariantCultureIgnoreCase))
            {
                // same file content - user probably doesn't need to know
                ConflictOtherSelectorSameContent(newFile, conflictingFile, silent);
            }
            else
            {
                // same file name but different content
                ConflictOtherSelectorDifferentContent(newFile, conflictingFile, silent);
            }
        }

        /// <summary>
        /// Silent mode picks "Share This". Both sharing answers remove both entries from the job
        /// selector and give them the same content: "Share Existing" points the new attachment at
        /// the existing file's path, "Share This" points the existing one at the new path.
        /// </summary>
        private void ConflictOtherSelectorDifferentContent(FileAttachment newFile, FileAttachment conflictingFile, bool silent)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                string ask = $"\r\nA file named '{newFile.Name}' already exists in the project.\r\n\r\nThe files have the same name, but different content.\r\nThe existing file is {conflictingFile.FileSize} bytes.\r\nThis file is {newFile.FileSize} bytes.\r\n\r\nRename this file to avoid file collisions on the controller.\r\nAlternatively, share all occurrences of the file as a project file.\r\nYou may:\r\n    - share the existing file, or\r\n    - share this file.";
                string decision = ShowCollisionMessageWindow(silent, "Share This", ask, new string[] { "Rename", "Share Existing", "Share This" }, "Rename");

                // Called with no file only to learn whether a job selector exists; nothing is
                // removed here.
                bool? isJobFileAttachmentSelector = UnlinkConflictFileFromJobSelector(0, null);

                if ("Rename".Equals(decision, StringComparison.InvariantCultureIgnoreCase))
                {
                    newFile.Renaming = true;
                }
                else if ("Share Existing".Equals(decision, StringComparison.InvariantCultureIgnoreCase))
                {
                    this.JobFileAttachmentSelector?.Remove(newFile);
                    this.JobFileAttachmentSelector?.Remove(conflictingFile);
                    newFile.Replace(conflictingFile.Path);
                    newFile.IsLinked = isJobFileAttachmentSelector;
                    conflictingFile.IsLinked = isJobFileAttachmentSelector;
                }
                else if ("Share This".Equals(decision, StringComparison.InvariantCultureIgnoreCase))
                {
                    this.JobFileAttachmentSelector?.Remove(newFile);
                    this.JobFileAttachmentSelector?.Remove(conflictingFile);
                    newFile.IsLinked = isJobFileAttachmentSelector;
                    conflictingFile.Replace(newFile.Path);
                    conflictingFile.IsLinked = isJobFileAttachmentSelector;
                }
            });
        }

        /// <summary>
        /// "Share" only takes both entries out of the job selector; silent mode shares.
        /// </summary>
        private void ConflictOtherSelectorSameContent(FileAttachment newFile, FileAttachment conflictingFile, bool silent)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                string ask = $"\r\n'{newFile.Name}' already exists in the project.\r\n\r\nThe file can be linked as a shared project file." +
                        $"\r\nAlternatively, you may add this duplicate copy but it must be renamed to avoid file collisions on the controller.";

                string decision = ShowCollisionMessageWindow(silent, "Share", ask, new string[] { "Share", "Rename" }, "Share");
                if ("Rename".Equals(decision, StringComparison.InvariantCultureIgnoreCase))
                {
                    newFile.Renaming = true;
                }
                else if ("Share".Equals(decision, StringComparison.InvariantCultureIgnoreCase))
                {
                    this.JobFileAttachmentSelector?.Remove(newFile);
                    this.JobFileAttachmentSelector?.Remove(conflictingFile);
                }
            });
        }

        #endregion

        #region Job Linkage

        /// <summary>
        /// Does nothing for a null stored file or when its content path already exists; otherwise
        /// starts a pull of that file's content through the synchronizer, reporting to a progress
        /// object on the new attachment.
        /// </summary>
        private void PullFileIfMissing(FileAttachment newFile, LocalFile conflictingFile)
        {
            if (conflictingFile != null)
            {
                string contentPath = conflictingFile.GetContentPath();
                if (!File.Exists(contentPath))
                {
                    newFile.Progress = new Fusion.Progress();
                    fileSync.PullContentAsync(Host, conflictingFile.Id, newFile.Progress);

                    newFile.Progress = null;
                }
            }
        }

        private Dictionary<long, List<long>> UnlinkFromJobs(FileAttachment conflictingFileAttachment)
        {
            Dictionary<long, List<long>> unlinks = new Dictionary<long, List<long>>();
            if (conflictingFileAttachment != null)
            {
                using (var store = new Storage(applicationState.CurrentProjectPath))
                {
                    foreach (Todo job in store.Todos.Where(tt => tt.Type == "Survey" && !tt.IsDeleted && tt.Status != "CLOSED"))
                    {
                        //Attachment id for the file
                        if (job.GetAttachedFiles(store).Any(aa => aa.State != EntityState.Deleted && aa.State != EntityState.DeSynchronized && conflictingFileAttachment.Name.Equals(aa.LocalFile.Name, StringComparison.InvariantCultureIgnoreCase)))
                        {
                            AddJobAttachmentToUnlink(unlinks, conflictingFileAttachment.Id, job);
                        }
                    }
                }
            }

            return unlinks;
        }

        /// <summary>
        /// Creates a job's list on first use and skips an id already listed, so repeated calls for
        /// the same job and file leave one entry.
        /// </summary>
        private void AddJobAttachmentToUnlink(Dictionary<long, List<long>> unlinks, long conflictingFileId, Todo jobTodo)
        {
            if (!unlinks.ContainsKey(jobTodo.Id))
            {
                unlinks.Add(jobTodo.Id, new List<long>());
            }

            if (!unlinks[jobTodo.Id].Any(ff => ff == conflictingFileId))
            {
                unlinks[jobTodo.Id].Add(conflictingFileId);
            }
        }

        #endregion Job Linkage

        #region Name Changed handling

        /// <summary>
        /// Runs the rename check off the UI thread under the same semaphore as adds, so it never
        /// overlaps an add; the continuation logs any error and releases the semaphore whether or
        /// not the check threw. A name that is still reserved gets no further check.
        /// </summary>
        private void HandleNameChanged(FileAttachment attachment)
        {
            Task.Run(async () =>
            {
                await addMutex.WaitAsync();
                if (!IsUsingReservedName(attachment))
                {
                    //attachment has already been interrogated on add ands is valid aside from a naming conflict.
                    HasNameConflict(attachment);
                }

            }).ContinueWith((t) =>
            {
                t.LogErrors(log, "Problem handling file rename");
                addMutex.Release();
            });
        }

        /// <summary>
        /// Only new attachments are checked. The name is looked up, ignoring case, among stored job
        /// files and among the other entries in both selectors; any hit shows a message and sets
        /// Renaming again, so the user renames once more. SingleOrDefault throws when two other
        /// entries in one selector share the name.
        /// </summary>
        private bool HasNameConflict(FileAttachment fileAttachment)
        {
            bool result = false;
            if (fileAttachment.Id == 0)
            {
                //New file in job files
                LocalFile existingJobFile = GetStoredJobFiles().FirstOrDefault(ff => ff.Name.Equals(fileAttachment.Name, StringComparison.InvariantCultureIgnoreCase));
                FileAttachment jobAttachment = this.JobFileAttachmentSelector == null ? null : this.JobFileAttachmentSelector.Files.SingleOrDefault(aa => !aa.Equals(fileAttachment) && aa.Name.Equals(fileAttachment.Name, StringComparison.InvariantCultureIgnoreCase));
                FileAttachment projectAttachment = this.ProjectFileAttachmentSelector.Files.SingleOrDefault(aa => !aa.Equals(fileAttachment) && aa.Name.Equals(fileAttachment.Name, StringComparison.InvariantCultureIgnoreCase));
                if (existingJobFile != null || jobAttachment != null || projectAttachment != null)
                {
                    // the file name is already present on the project - rename
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        string message = $"File name '{fileAttachment.Name}' is in use.";
                        Host.UI.ShowMessageDialog(message, "File Collision", "Geometry.Alert", new string[] { "Ok" }, "Ok", null);
                        fileAttachment.Renaming = true;
                    });
                }
            }
            return result;
        }

        #endregion

        #region IDisposable

        /// <summary>
        /// Standard dispose pattern; disposedValue stops a second call from disposing the semaphore
        /// twice.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    addMutex.Dispose();
                }
                disposedValue = true;
            }
        }

        /// <summary>
        /// Disposes the semaphore, so call it only after adds and rename checks have finished,
        /// since they wait on and release it.
        /// </summary>
        public void Dispose()
        {
            Dispose(disposing: true);
        }

        #endregion
    }
}
