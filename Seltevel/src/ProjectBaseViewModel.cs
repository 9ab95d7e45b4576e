/*
 * Base view model for project screens: it keeps the open project in CurrentProject, loading it
 * from local Storage at the path held in the application state. Published project selected,
 * updated and closed messages reload it and then call virtual hooks that subclasses override. File
 * helpers add, update or delete files in the local store, push each change with the file
 * synchronizer, and record which files belong to which setting as comma-separated identifiers in
 * remote project attributes. Static semaphores serialise file adding and attribute writes across
 * all instances. Other helpers export job files through the remote converter, collect and download
 * coordinate system geodata files, and read joint position data.
 */
using Autofac;
using Seltevel.Attachments;
using Seltevel.Common;
using Seltevel.Common.Analytics;
using Seltevel.ConnectAPI;
using Seltevel.OtherAPIs;
using Seltevel.Utils;
using Fusion;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;
using Brimeto.Connect.Data;
using Brimeto.Connect.Data.Models;
using Brimeto.Coordinates.Model;
using Brimeto.Identity.OAuth;
using License = Brimeto.Connect.Data.Models.License;
using FenraLor.Pipelines.API;

namespace Seltevel
{
    /// <summary>
    /// Services are only set by the parameterised constructor; the parameterless one leaves every
    /// service field null, so only CurrentProject is usable on such an instance.
    /// </summary>
    public class ProjectBaseViewModel : WindowViewModel
    {
        protected readonly IApplicationState aos;
        protected readonly IAttributesClient attributesClient;
        protected readonly ITodoSync todoSync;
        protected readonly IFileSynchronizer fileSync;
        protected readonly ILogger aot;
        protected readonly ILocalJobConverterClient localJobConverterClient;
        protected readonly IRemoteJobConverterClient remoteJobConverterClient;
        protected readonly ICoordinatesApiClient coordinatesAPIClient;
        private Project currentProject;
        /// <summary>
        /// Static, so one AddOrUpdateAndTagFiles call runs at a time across every instance of every
        /// subclass, not just per view model.
        /// </summary>
        private static readonly SemaphoreSlim addMutex = new SemaphoreSlim(1);
        /// <summary>
        /// Static lock shared by all instances that serialises SetProjectAttribute's
        /// read-modify-write of a project attribute, so two appends to the same comma list cannot
        /// overwrite each other.
        /// </summary>
        private static SemaphoreSlim mutateMutex = new SemaphoreSlim(1);

        public ProjectBaseViewModel()
        {
            // Fills CurrentProject with fixed sample values; no storage is opened here.
            CurrentProject = new Project { Name = "Project X", Description = "Earth is flat", Created = DateTimeOffset.Now, Modified = DateTimeOffset.Now };
        }

        public ProjectBaseViewModel(IApplicationState applicationState, IAttributesClient attributesClient, ILogger logger,
            ITodoSync todoSync, IFileSynchronizer fileSync, ILocalJobConverterClient localJobConverterClient, IRemoteJobConverterClient remoteJobConverterClient, ICoordinatesApiClient coordinatesAPIClient)
        {
            aos = applicationState;
            aot = logger;
            this.todoSync = todoSync;
            this.fileSync = fileSync;
            this.attributesClient = attributesClient;
            this.localJobConverterClient = localJobConverterClient;
            this.remoteJobConverterClient = remoteJobConverterClient;
            this.coordinatesAPIClient = coordinatesAPIClient;
            // The project is loaded only when a path is set and the store exists there; otherwise
            // CurrentProject stays null and ProjectIsOpen reports false.
            if (!string.IsNullOrEmpty(applicationState.CurrentProjectPath) && Storage.Exists(applicationState.CurrentProjectPath))
            {
                // The Storage is opened just long enough to read the project and is disposed at
                // once; every other method in this class opens its own short-lived Storage in the
                // same way.
                using (var store = new Storage(applicationState.CurrentProjectPath))
                {
                    CurrentProject = store.Project.Get();
                }
            }
        }

        /// <summary>
        /// SetValue from the base view model assigns the backing field; every handler below writes
        /// the project through this setter rather than the field.
        /// </summary>
        public Project CurrentProject { get => currentProject; set => SetValue(ref currentProject, value); }

        // The other names the screens use for the application state and the log
        protected IApplicationState applicationState => aos;
        protected IApplicationState AppSettings => aos;
        protected IApplicationState ApplicationState => aos;
        protected ILogger logger => aot;
        protected ILogger Logger => aot;
        protected ILogger log => aot;
        protected ILogger ApplicationLog => aot;
        protected ILogger Debug => aot;

        /// <summary>
        /// Opens the project store on every read, looks up the person for the store's current user
        /// and compares the role to ADMIN ignoring case; a missing person or a closed project gives
        /// false.
        /// </summary>
        public bool IsAdminUser
        {
            get
            {
                Person userPerson;
                if (ProjectIsOpen)
                {
                    using (var store = new Storage(aos.CurrentProjectPath))
                    {
                        userPerson = store.Persons.Get(store.CurrentUserIdentifier);

                        return "ADMIN".Equals(userPerson?.Role, StringComparison.InvariantCultureIgnoreCase);
                    }
                }
                else return false;
            }
        }

        /// <summary>
        /// Both a loaded project and a non-empty path are needed; a project set by the
        /// parameterless constructor alone does not count as open.
        /// </summary>
        protected bool ProjectIsOpen => CurrentProject != null && !string.IsNullOrEmpty(aos.CurrentProjectPath);

        /// <summary>
        /// Clears the project first so subclass hooks see a closed project, then runs the selection
        /// hook.
        /// </summary>
        [PublishedMethod(InvokeIn = InvokeIn.Background)]
        public void ProjectView_ProjectClosed()
        {
            CurrentProject = null;
            DoProjectSelected();
        }

        [PublishedMethod(InvokeIn = InvokeIn.Background)]
        public async Task ProjectView_ProjectSelected()
        {
            try
            {
                if (!string.IsNullOrEmpty(aos.CurrentProjectPath) && Storage.Exists(aos.CurrentProjectPath))
                {
                    using (var store = new Storage(aos.CurrentProjectPath))
                    {
                        CurrentProject = store.Project.Get();

                        await DoProjectSelected();
                    }
                }
            }
            catch (Exception ex)
            {
                aot.Error("Problem handling project changed", ex);
            }
        }

        [PublishedMethod(InvokeIn = InvokeIn.Background)]
        public void ProjectView_ProjectUpdated()
        {
            try
            {
                if (!string.IsNullOrEmpty(aos.CurrentProjectPath) && Storage.Exists(aos.CurrentProjectPath))
                {
                    using (var store = new Storage(aos.CurrentProjectPath))
                    {
                        CurrentProject = store.Project.Get();

                        DoProjectUpdated();
                    }
                }
            }
            catch (Exception ex)
            {
                aot.Error("Problem handling project changed", ex);
            }
        }

        /// <summary>
        /// Default hooks do nothing and return a completed task; subclasses override them to react
        /// after CurrentProject has been reloaded.
        /// </summary>
        protected virtual Task DoProjectSelected()
        {
            return Task.FromResult(0);
        }

        protected virtual Task DoProjectUpdated()
        {
            return Task.FromResult(0);
        }

        /// <summary>
        /// Adds or updates the given files under the connect path, then writes each pushed file's
        /// identifier into the project attributes of its settings and tells the host which settings
        /// changed. The whole sequence runs under addMutex, and the finally block releases it even
        /// when a pull, push or attribute write throws.
        /// </summary>
        protected async Task<AddOrUpdateFilesResult> AddOrUpdateAndTagFiles(Progress progress, IEnumerable<TaggedFile> taggedFiles, string connectPath = "Configuration", bool checkInConnectPathAlone = false)
        {
            await addMutex.WaitAsync().ConfigureAwait(false);
            try
            {

                // Pulls remote changes first so the local store is current before files are
                // matched against it.
                await fileSync.PullAsync(Host, CancellationToken.None);

                var fileSaveResult = await AddOrUpdateFiles(progress, taggedFiles, connectPath, checkInConnectPathAlone);
                var changedSettings = new List<SettingsData>();

                // Set connect metadata to default
                progress?.Report("Configuring project...");

                using (var storage = new Storage(aos.CurrentProjectPath))
                {
                    // StoreFileLocalId stays 0 unless SyncFileToProject set it, so only files that
                    // reached the store are configured.
                    foreach (var file in fileSaveResult.PushedFiles.Where(ff => ff.StoreFileLocalId > 0))
                    {
                        var storeFile = storage.Files.Get(file.StoreFileLocalId);
                        if (storeFile != null)
                        {
                            if (Guid.TryParse(storeFile.Identifier, out _))
                                aot.Warn("Skipping file add due to absence of valid Identifier. Name=" + storeFile.Name + ", Identifier=" + storeFile.Identifier);
                            else
                            {
                                // For a MultiFile setting the identifier is appended to the
                                // attribute's comma list; otherwise it replaces the attribute
                                // value (see SetProjectAttribute).
                                foreach (var setting in file.Settings)
                                {
                                    await SetProjectAttribute(setting, storeFile.Identifier);
                                }
                                changedSettings.AddRange(file.Settings);
                            }
                        }
                    }
                }

                // The host is notified once with the settings of every configured file, and not at
                // all when none were configured.
                if (changedSettings.Any())
                    Host.Invoke<ProjectSetup_FilesChangedExternally>(m => m(this, changedSettings));

                return fileSaveResult;
            }
            finally
            {
                addMutex.Release();
            }
        }

        /// <summary>
        /// Finds or creates the connect folder, then syncs each tagged file into it or into the
        /// file's own destination folder, sorting files into pushed and failed lists; a final pull
        /// refreshes the local store. Per-file errors are caught in SyncFileToProject, so one bad
        /// file does not stop the rest.
        /// </summary>
        protected async Task<AddOrUpdateFilesResult> AddOrUpdateFiles(Progress progress, IEnumerable<TaggedFile> taggedFiles, string connectPath = "Configuration", bool checkInConnectPathAlone = false)
        {
            var pushedFiles = new ConcurrentBag<TaggedFile>();
            var failedFiles = new ConcurrentBag<string>();
            AddOrUpdateFilesResult result = new AddOrUpdateFilesResult() { PushedFiles = new List<TaggedFile>(), FailedFiles = new List<string>() };

            using (var storage = new Storage(aos.CurrentProjectPath))
            {
                bool createdConfigFolder = false;
                // The out flag reports whether the folder was just made; folder sync only runs in
                // that case.
                var configurationFolder = storage.CreateOrFindFolder(connectPath, true, out createdConfigFolder);

                // A throwaway Progress is used here, so folder sync does not report to the
                // caller's progress.
                using (Progress p = new Progress())
                {
                    if (createdConfigFolder)
                    {
                        await fileSync.SyncFolders(Host, p);
                    }
                }

                // Every live file in the project, gathered once, lets SyncFileToProject find a
                // file that sits in another folder.
                List<LocalFile> TCFolders = new List<LocalFile>();
                FindAllFiles(storage.Files.RootFolder, ref TCFolders);

                foreach (var tf in taggedFiles)
                {
                    LocalFile destinfolder = configurationFolder;
                    // Strips the file name out of its destination path, e.g. Name "a.xml" and path
                    // "Setup/a.xml" give "Setup/"; an empty result keeps the default connect
                    // folder.
                    tf.DestinationConnectPath = tf.DestinationConnectPath.Replace(tf.Name, "");
                    if (!string.IsNullOrEmpty(tf.DestinationConnectPath))
                    {
                        createdConfigFolder = false;
                        destinfolder = storage.CreateOrFindFolder(tf.DestinationConnectPath, true, out createdConfigFolder);
                        using (Progress p = new Progress())
                        {
                            if (createdConfigFolder)
                            {
                                await fileSync.SyncFolders(Host, p);
                            }
                        }
                    }
                    // A null result means the file was missing, failed to upload, was deleted or
                    // threw; its name goes to FailedFiles.
                    var x = await SyncFileToProject(destinfolder, tf, progress, TCFolders, checkInConnectPathAlone);
                    if (x == null)
                    {
                        failedFiles.Add(tf.Name);
                    }
                    else
                    {
                        pushedFiles.Add(x);
                    }
                }

                // ConcurrentBag does not keep insertion order, so PushedFiles and FailedFiles need
                // not match the input order.
                result.PushedFiles = pushedFiles.ToList();
                result.FailedFiles = failedFiles.ToList();

                await fileSync.PullAsync(Host, CancellationToken.None);
            }

            return result;
        }

        /// <summary>
        /// Walks the folder tree depth first, adding each non-deleted file but descending into
        /// every folder regardless of its status; a null root adds nothing.
        /// </summary>
        public void FindAllFiles(LocalFile rootFolder, ref List<LocalFile> returnList)
        {
            if (rootFolder == null) return;

            foreach (var file in rootFolder.Children)
            {
                if (file.GetStatus() != LocalFileStatus.Deleted && file.IsFolder == false)
                {
                    returnList.Add(file);
                }
                if (file.IsFolder == true)
                {
                    FindAllFiles(file, ref returnList);
                }
            }
        }

        /// <summary>
        /// Matches the tagged file to an existing store file by local id or case-insensitive name,
        /// first in the target folder and then, unless limited to it, anywhere in the project. A
        /// new file is added; an existing one is replaced only when its content hash differs. Only
        /// a change, or a file already marked Updated, is pushed. Returns the tagged file with
        /// StoreFileLocalId set, or null on failure.
        /// </summary>
        private async Task<TaggedFile> SyncFileToProject(LocalFile configurationFolder, TaggedFile tf, Progress progress, List<LocalFile> TCFolders = null, bool checkInConnectPathAlone = false)
        {
            try
            {
                var fileName = tf.Name;
                // find file if added already
                var localFile = configurationFolder.Children.FirstOrDefault(f => f.GetStatus() != LocalFileStatus.Deleted && (f.Id == tf.StoreFileLocalId || f.Name.Equals(fileName, StringComparison.InvariantCultureIgnoreCase)));
                // Stays null when nothing changed, which skips the upload below.
                long? confirmedLocalFileId = null;

                localFile = GetFileFromConnectFolder(TCFolders, localFile, tf, checkInConnectPathAlone);

                if (localFile == null)
                {
                    // need to check the file exists before adding
                    if (File.Exists(tf.FilePath) == false)
                    {
                        // Thrown into the catch below, so a missing source file is logged and
                        // gives null rather than escaping.
                        throw new FileNotFoundException("Unable to add file to project", tf.FilePath);
                    }

                    localFile = await configurationFolder.AddFileAsync(tf.FilePath, tf.Name);
                    confirmedLocalFileId = localFile.Id;
                }
                // need to check whether the file is different
                else if (localFile.GetStatus() != LocalFileStatus.Deleted && File.Exists(tf.FilePath))
                {
                    using (var stream = new FileStream(tf.FilePath, FileMode.Open, FileAccess.Read))
                    {
                        // Hash comparison ignores case; an equal hash keeps the stored content.
                        if (localFile.Hash.Equals(Utils.Hash.ComputeHash(stream), StringComparison.InvariantCultureIgnoreCase) == false)
                        {
                            await localFile.UpdateFileAsync(tf.FilePath);
                            confirmedLocalFileId = localFile.Id;
                        }
                        else if (localFile.GetStatus() == LocalFileStatus.Updated)
                        {
                            // so file is up to date, but its tagged updated
                            // must export with the equals above but missed
                            confirmedLocalFileId = localFile.Id;
                        }
                    }
                }

                // Set before the upload, so even a failed push leaves the local id on the tagged
                // file.
                tf.StoreFileLocalId = localFile.Id;

                // Only if changes made should this be uploaded again
                if (confirmedLocalFileId != null)
                {
                    var uploadOk = await fileSync.PushAsync(Host, confirmedLocalFileId.Value, progress);
                    if (uploadOk == false)
                    {
                        aot.Warn("Failed to upload " + localFile.Name + " to project");
                        return null;
                    }
                }

                if (localFile.GetStatus() != LocalFileStatus.Deleted)
                {
                    return tf;
                }
            }
            catch (Exception ex)
            {
                aot.Error("Failed to sync file " + tf.Name + " at " + tf.FilePath, ex);
            }
            return null;
        }

        private LocalFile GetFileFromConnectFolder(List<LocalFile> tCFolders, LocalFile localFile, TaggedFile tf, bool checkInConnectPathAlone)
        {
            // The project-wide search runs only when the folder search found nothing and the
            // caller did not ask to stay within the connect path.
            if (localFile == null && checkInConnectPathAlone == false)
            {
                localFile = tCFolders.FirstOrDefault(f => f.GetStatus() != LocalFileStatus.Deleted && (f.Id == tf.StoreFileLocalId || f.Name.Equals(tf.Name, StringComparison.InvariantCultureIgnoreCase)));
            }

            return localFile;
        }

        /// <summary>
        /// For each deleted attachment, finds the setting whose attribute list holds the stored
        /// file's identifier, removes the file content, deletes and pushes the deletion, and
        /// removes the identifier from that attribute. The inner break stops after the first
        /// matching setting, so a file listed under several settings is only unlinked from the
        /// first.
        /// </summary>
        protected async Task RemoveDeletedFiles(Progress progress, IEnumerable<SettingsData> settingsItems, IEnumerable<FileAttachment> deletions)
        {
            foreach (var deletion in deletions)
            {
                foreach (var settingGroup in settingsItems)
                {
                    // A missing or empty attribute skips this setting without opening the store.
                    var attr = await GetProjectAttribute(settingGroup.ConnectTag);

                    if (string.IsNullOrEmpty(attr) == false)
                    {
                        var items = attr.Split(',');
                        using (var store = new Storage(aos.CurrentProjectPath))
                        {
                            // The match needs type File, the same id and the same name ignoring
                            // case; among matches the highest Revision wins, with a null Revision
                            // counted as 1.
                            var storeFile = store.Files.Where(vv => vv.Type == "File" && vv.Id == deletion.Id && vv.Name.Equals(deletion.Name, StringComparison.InvariantCultureIgnoreCase))
                                .GroupBy(vv => vv.Name, (key, grouping) => grouping.MaxBy(groupItems => groupItems.Revision ?? 1)).FirstOrDefault();

                            if (storeFile != null && items.Contains(storeFile.Identifier))
                            {
                                // Content removal failures are only logged; the store entry is
                                // still deleted and the deletion pushed.
                                var failedToDelete = storeFile.TryRemoveAllContent();
                                LogFailedDeleteFiles(failedToDelete);

                                storeFile.Delete();

                                using (Progress p = new Progress())
                                {
                                    // The caller's progress is used when given, otherwise a
                                    // throwaway one.
                                    await fileSync.PushAsync(Host, storeFile.Id, progress ?? p);
                                }

                                // Remove connect metadata if this file was associated to this 
                                // setting
                                await RemoveProjectAttribute(settingGroup.ConnectTag, storeFile.Identifier);
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Logs all failed paths as one comma-joined error, and nothing when the list is empty.
        /// </summary>
        private void LogFailedDeleteFiles(List<string> failedToDelete)
        {
            if (failedToDelete.Any())
            {
                var ss = string.Join(",", failedToDelete.ToArray());
                aot.Error("Failed to delete files " + ss);
            }
        }

        /// <summary>
        /// Writes each attachment's stream over its store file and pushes it; attachments whose id
        /// is not in the store are skipped silently. A single pull at the end refreshes the store.
        /// </summary>
        protected async Task SaveUpdatedFiles(Progress progress, IEnumerable<FileAttachment> updates)
        {
            using (var store = new Storage(aos.CurrentProjectPath))
            {
                foreach (var updated in updates)
                {
                    var storeFile = store.Files.Get(updated.Id);
                    if (storeFile != null)
                    {
                        using (var stream = updated.GetStream())
                        {
                            await storeFile.UpdateFileAsync(stream);
                        }

                        await fileSync.PushAsync(Host, storeFile.Id, progress);
                    }
                }

                await fileSync.PullAsync(Host, CancellationToken.None);
            }
        }

        /// <summary>
        /// Reads the grid and geoid file names referenced by a coordinate system element and
        /// returns them with their expected extensions. Each name gets ".ext" added unless it
        /// already ends with that extension, e.g. GeoidName "Geoid1" with "ggf" gives "Geoid1.ggf",
        /// while "Geoid1.ggf" is kept as is. A null extension keeps the name unchanged, and empty
        /// or absent elements add nothing.
        /// </summary>
        protected IEnumerable<string> GetCoordinateSystemFileNames(XElement coordinateSystemElement)
        {
            var csPaths = new List<string>();

            Func<XElement, string, bool> fileEle = (XElement fileElement, string extension) =>
            {
                if (!string.IsNullOrEmpty(fileElement?.Value))
                {
                    if (!string.IsNullOrEmpty(extension) && !fileElement.Value.EndsWith(extension, StringComparison.InvariantCultureIgnoreCase))
                    {
                        csPaths.Add(fileElement.Value + "." + extension);
                    }
                    else
                    {
                        csPaths.Add(fileElement.Value ?? "");
                    }
                }
                return true;
            };

            // A null element gives an empty list.
            if (coordinateSystemElement != null)
            {
                // Projection
                fileEle(coordinateSystemElement.XPathSelectElement("Projection/ShiftGridFileName"), "sgf");
                fileEle(coordinateSystemElement.XPathSelectElement("Projection/NorthGridFile"), "pgf");
                fileEle(coordinateSystemElement.XPathSelectElement("Projection/EastGridFile"), "pgf");
                fileEle(coordinateSystemElement.XPathSelectElement("Projection/ProjectionGridFile"), "pjg");
                fileEle(coordinateSystemElement.XPathSelectElement("Projection/SnakeGridParameterFile"), "dat");

                // Vertical
                fileEle(coordinateSystemElement.XPathSelectElement("VerticalAdjustment/GeoidName"), "ggf");

                // Datum
                if ("RTCMGrid".Equals(coordinateSystemElement.XPathSelectElement("Datum/Type")?.Value, StringComparison.InvariantCultureIgnoreCase))
                {
                    fileEle(coordinateSystemElement.XPathSelectElement("Datum/GridName"), "rtd");
                }
                else if(DatumType.Transformation.ToString().Equals(coordinateSystemElement.XPathSelectElement("Datum/Type")?.Value, StringComparison.InvariantCultureIgnoreCase))
                {
                    fileEle(coordinateSystemElement.XPathSelectElement("Datum/LatitudeShiftGridFileName"), null);
                    fileEle(coordinateSystemElement.XPathSelectElement("Datum/LongitudeShiftGridFileName"), null);
                    fileEle(coordinateSystemElement.XPathSelectElement("Datum/HeightShiftGridFileName"), null);
                    fileEle(coordinateSystemElement.XPathSelectElement("Datum/GridName"), "cdg");
                }
            }

            return csPaths;
        }

        /// <summary>
        /// Does nothing for a setting without a ConnectTag; MultiFile chooses append mode.
        /// </summary>
        protected async Task SetProjectAttribute(SettingsData setting, string fileId)
        {
            if (setting.ConnectTag != null)
            {
                await SetProjectAttribute(setting.ConnectTag, fileId, setting.MultiFile, false);
            }
        }

        /// <summary>
        /// Gets or creates the project attribute, then works out the new value. In append mode the
        /// current comma list gains the value if absent, or loses it if present and toRemove is
        /// set; empty entries are dropped. For example "a,b" plus "c" becomes "a,b,c". Otherwise
        /// the value replaces the attribute. It writes only when the value changed, and errors are
        /// logged, not thrown.
        /// </summary>
        protected async Task SetProjectAttribute(string attributeName, string attributeValue, bool append = false, bool toRemove = false)
        {
            try
            {
                await mutateMutex.WaitAsync();

                ConnectAttribute attrib = await attributesClient.GetProjectAttributeAsync(attributeName);
                if (attrib == null)
                {
                    attrib = await attributesClient.CreateAttributeAsync(AttributeType.PROJECT, attributeName);
                }

                var proposedValue = attributeValue;

                if (append)
                {
                    var split = string.IsNullOrEmpty(attrib?.Value) ? new List<string>() : attrib.Value.Split(',').ToList();

                    if (!split.Contains(attributeValue))
                    {
                        split.Add(attributeValue);
                    }
                    else if (toRemove)
                    {
                        split.Remove(attributeValue);
                    }

                    SendFileAttributesLimitToTDCAF(attributeName, split);

                    proposedValue = string.Join(",", split.Where(s => !string.IsNullOrEmpty(s)));
                }

                // A file attribute's value is first passed through GetValidFileTags before it is
                // written.
                if (attrib != null && attrib.Value != proposedValue)
                {
                    if (SettingsData.IsFileAttribute(attrib.Name))
                    {
                        proposedValue = attributesClient.GetValidFileTags(proposedValue, null);
                    }

                    await attributesClient.SetProjectAttributeValueAsync(attrib.Id, proposedValue);
                }
            }
            catch (Exception ex)
            {
                aot.Error("Failed to set attribute (" + attributeName + "," + attributeValue + ")", ex);
            }
            finally
            {
                mutateMutex.Release();
            }
        }

        /// <summary>
        /// Sends an analytics event when an attribute's list goes over 85 entries; the list itself
        /// is not trimmed.
        /// </summary>
        private void SendFileAttributesLimitToTDCAF(string attributename, List<string> items)
        {
            if (items.Count > 85)
            {
                AnalyticsFacade.SendAttributeLimitEvent(attributename);
            }
        }

        /// <summary>
        /// Removes one identifier from the attribute's comma list and writes back only if the text
        /// changed, e.g. "a,b,c" without "b" becomes "a,c". List.Remove drops only the first
        /// occurrence, and a missing attribute or empty value does nothing.
        /// </summary>
        protected async Task RemoveProjectAttribute(string attributeName, string attributeValue)
        {
            try
            {
                ConnectAttribute attrib = await attributesClient.GetProjectAttributeAsync(attributeName);

                if (attrib != null && !string.IsNullOrEmpty(attrib.Value))
                {
                    var split = attrib.Value.Split(',').ToList();

                    split.Remove(attributeValue);

                    var proposedValue = string.Join(",", split.ToArray());

                    if (proposedValue != attrib.Value)
                    {
                        await attributesClient.SetProjectAttributeValueAsync(attrib.Id, proposedValue);
                    }
                }
            }
            catch (Exception ex)
            {
                aot.Error("Failed to set attribute (" + attributeName + "," + attributeValue + ")", ex);
            }
        }

        /// <summary>
        /// Reads the remote project attribute. If the remote has none, it falls back to the local
        /// project's stored properties and returns string.Empty when the key is absent there too.
        /// Errors are logged and also give string.Empty.
        /// </summary>
        protected async Task<string> GetProjectAttribute(string attributeName)
        {
            if (ProjectIsOpen == false && aos.CurrentProjectPath == null)
                return null;

            try
            {
                ConnectAttribute attrib = await attributesClient.GetProjectAttributeAsync(attributeName);

                if (attrib == null)
                {
                    using (var store = new Storage(aos.CurrentProjectPath))
                    {
                        var project = store.Project.Get();
                        var attributes2 = store.GetProperties(project);
                        return attributes2.ContainsKey(attributeName) ? attributes2[attributeName] : string.Empty;
                    }
                }

                return attrib?.Value;
            }
            catch (Exception ex)
            {
                aot.Error("Failed to get attribute " + attributeName, ex);
            }

            return string.Empty;
        }

        /// <summary>
        /// Uploads the job file to the remote converter and exports the resulting job to
        /// outputPath. It returns false when the file is missing, the upload gives no id, or the
        /// export fails.
        /// </summary>
        protected async Task<bool> ExportJob(string jobFilePath, string outputPath)
        {
            var exportedOk = false;
            if (File.Exists(jobFilePath))
            {
                var jobId = await remoteJobConverterClient.UploadFileAsync(jobFilePath).ConfigureAwait(false);
                if (jobId != null)
                    exportedOk = await remoteJobConverterClient.Export(jobId.Value, outputPath);
            }
            return exportedOk;
        }

        /// <summary>
        /// Exports to a uniquely named temporary .jxl file in the app data folder, loads it and
        /// deletes it; null means the export failed.
        /// </summary>
        protected async Task<XDocument> ExportJob(string jobFilePath)
        {
            XDocument jxlDoc = null;
            var tempPath = Path.Combine(aos.AppDataFolder, Guid.NewGuid().ToString() + ".jxl");
            if (await ExportJob(jobFilePath, tempPath))
            {
                jxlDoc = XDocumentHelper.LoadUsingStream(tempPath);
                File.Delete(tempPath);
            }
            return jxlDoc;
        }

        /// <summary>
        /// Reads the select attribute of the stylesheet's fileExt variable and strips single
        /// quotes, e.g. select "'csv'" gives "csv". It returns null when the variable or attribute
        /// is absent.
        /// </summary>
        protected string GetReportExtension(string xsltPath)
        {
            var nsmgr = new XmlNamespaceManager(new NameTable());
            nsmgr.AddNamespace("xsl", "http://www.w3.org/1999/XSL/Transform");
            return XDocument.Load(xsltPath)
                            .XPathSelectElement("/xsl:stylesheet/xsl:variable[@name='fileExt']", nsmgr)
                            ?.Attribute("select")
                            ?.Value.Replace("'", string.Empty);
        }

        /// <summary>
        /// Fetches the geodata files a coordinate system needs into the geodata folder and returns
        /// their local paths. cdg and rtd files are skipped. Other names are downloaded directly
        /// when the service reports a size above zero; otherwise they are looked up as geoids by
        /// base name.
        /// </summary>
        protected async Task<List<string>> DownloadMissingCoordinateSystemFiles(IEnumerable<string> coordinateSystemFiles,XElement csElement)
        {
            var result = new List<string>();

            foreach (var fileName in coordinateSystemFiles)
            {
                if (fileName.EndsWith(".cdg", StringComparison.InvariantCultureIgnoreCase) == true)
                {
                    continue;
                }
                string localPath = Path.Combine(aos.GeodataFolder, fileName);
                // Not a local geodata file
                if (fileName.EndsWith(".rtd", StringComparison.InvariantCultureIgnoreCase) == false)
                {
                    if (await coordinatesAPIClient.GetGeodataFileSizeAsync(fileName) > 0)
                    {
                        await coordinatesAPIClient.DownloadGeodataFileAsync(fileName, localPath);
                        result.Add(localPath);
                    } // maybe File is Geoid
                    else
                    {
                        IEnumerable<GeoidX> matches = null;
                        string gName = Path.GetFileNameWithoutExtension(fileName);
                        matches = await coordinatesAPIClient.ListGeoidsAsync(gName);
                        result = await HanldeMissingGeodataFile(matches, result, fileName);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Downloads every geoid match. With no matches, an existing local file is reused; if there
        /// is none, a Missing Geoid dialog is shown on the UI dispatcher from a task that is not
        /// awaited, and the path is left out of the result.
        /// </summary>
        private async Task<List<string>> HanldeMissingGeodataFile(IEnumerable<GeoidX> matches, List<string> result, string name)
        {
            if (matches?.Any() == true)
            {
                result = await DownloadMissingGeodataFile(matches, result);
            }
            else
            {
                string localPath = Path.Combine(aos.GeodataFolder, name);
                if (File.Exists(localPath))
                {
                    result.Add(localPath);
                    return result;
                }
                else
                {
                    var t =Task.Run(() => Application.Current.Dispatcher.Invoke(() => Host.UI.ShowMessageDialog($"Geoid file '{name}' not found.", "Missing Geoid")));
                }
            }
            return result;
        }

        /// <summary>
        /// Each match's own file name, not the requested name, sets the local path, so one request
        /// can add several paths.
        /// </summary>
        private async Task<List<string>> DownloadMissingGeodataFile(IEnumerable<GeoidX> matches, List<string> result)
        {
            string localPath = string.Empty;
            foreach (var match in matches)
            {
                localPath = Path.Combine(aos.GeodataFolder, match.GeoidFileName);

                await DownloadGeodataFile(localPath, match);

                result.Add(localPath);
            }
            return result;
        }

        /// <summary>
        /// For an existing file, its creation time is passed as a third argument to the download
        /// call.
        /// </summary>
        private async Task DownloadGeodataFile(string localPath, GeoidX match)
        {
            FileInfo fInfo = new FileInfo(localPath);
            if (!fInfo.Exists)
            {
                await coordinatesAPIClient.DownloadGeodataFileAsync(match.GeoidFileName, localPath);
            }
            else
            {
                await coordinatesAPIClient.DownloadGeodataFileAsync(match.GeoidFileName, localPath, fInfo.CreationTimeUtc);
            }
        }

        /// <summary>
        /// Maps each joint's id, read from the given tally field, to its IdxData, using "0" when
        /// IdxData is null. Joints with an empty id are skipped, and TryAdd keeps the first joint
        /// for a repeated id.
        /// </summary>
        public void SetExistingIdxData(Joint[] jointlist, int jointIDTallyFieldIndex, out IDictionary<string, string> existingIdxItems)
        {
            existingIdxItems = new Dictionary<string, string>();
            foreach (var joint in jointlist)
            {
                if (string.IsNullOrEmpty(joint.TallyFields[jointIDTallyFieldIndex]) == false)
                {
                    existingIdxItems.TryAdd(joint.TallyFields[jointIDTallyFieldIndex], joint.IdxData ?? "0");
                }
            }
        }

        /// <summary>
        /// Returns the stored data minus its first comma-separated item, e.g. "3,10,20" gives
        /// "10,20". Data of "0", empty data or a single item give "No Positions Defined". The
        /// indexer throws when jointid is not a key.
        /// </summary>
        public string GetPositionFromIdx(IDictionary<string, string> idxdata, string jointid)
        {
            if (idxdata != null && !string.IsNullOrEmpty(jointid))
            {
                var PositionsData = idxdata[jointid];
                if (!string.IsNullOrEmpty(PositionsData) && PositionsData != "0")
                {
                    var items = PositionsData.Split(',');
                    if (items.Length > 1)
                    {
                        return PositionsData.Replace(items[0] + ",", "");
                    }
                }
            }
            return "No Positions Defined";
        }

        /// <summary>
        /// Input and output of the add flow: SyncFileToProject sets StoreFileLocalId, and
        /// AddOrUpdateFiles rewrites DestinationConnectPath to a folder path.
        /// </summary>
        protected class TaggedFile
        {
            public string Name { get; set; }

            public string FilePath { get; set; }

            public IEnumerable<SettingsData> Settings { get; set; } = new List<SettingsData>();

            /// <summary>
            /// Stays 0 until the file is matched or added in the store; AddOrUpdateAndTagFiles
            /// treats 0 as not stored.
            /// </summary>
            public long StoreFileLocalId { get; set; }

            /// <summary>
            /// Empty means the file goes into the connect path folder passed to AddOrUpdateFiles.
            /// </summary>
            public string DestinationConnectPath { get; set; } = string.Empty;
        }

        protected class AddOrUpdateFilesResult
        {
            public List<TaggedFile> PushedFiles { get; set; }
            public List<string> FailedFiles { get; set; }
        }

        delegate Task<IEnumerable<License>> License_GetLicenses();

        /// <summary>
        /// Delegate shape that AddOrUpdateAndTagFiles passes to Host.Invoke to report settings
        /// whose files changed.
        /// </summary>
        delegate Task ProjectSetup_FilesChangedExternally(object sender, IEnumerable<SettingsData> settings);
    }
}
