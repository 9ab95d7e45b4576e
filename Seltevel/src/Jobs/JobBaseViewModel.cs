/*
 * Loads, converts and links job data for job screens, drawing on the local project store, the
 * to-do sync service, the attributes client and the job service. Job XML is found by matching
 * attachment names built from the job file name plus .jxl or .job, and content is pulled on demand
 * when the local copy is missing. SetFormatters fills the formatters field from a display-settings
 * element, and AddItemToDisplayGroup then reads it, so settings should be applied before items are
 * added. Methods that change a file selector do so on the UI dispatcher, and each method opens and
 * disposes its own Storage instead of holding one.
 */
using Seltevel.Attachments;
using Seltevel.Common;
using Seltevel.Common.JobService;
using Seltevel.Common.JobService.Response;
using Seltevel.ConnectAPI;
using Seltevel.Jobs.JobXMLSchema;
using Seltevel.OtherAPIs;
using Seltevel.Utils;
using Fusion;
using Fusion.Messaging;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Xml.Linq;
using System.Xml.XPath;
using Brimeto.Connect.Data;
using Brimeto.Connect.Data.Models;
using Brimeto.Connect.Data.Sync;

namespace Seltevel.Jobs
{
    public class JobBaseViewModel : ProjectBaseViewModel
    {
        /// <summary>
        /// Shared read-only quantities whose magnitude is NaN, which no real measurement equals
        /// because NaN compares unequal even to itself.
        /// </summary>
        public static readonly Length NullLength = new Length(double.NaN);
        public static readonly Angle NullAngle = new Angle(double.NaN);
        /// <summary>
        /// Only the full constructor sets this. After the parameterless constructor it stays null,
        /// so GetJxlFromJobService cannot be used.
        /// </summary>
        private IJobServiceClient jobServiceClient = null;

        /// <summary>
        /// Unit and precision settings that SetFormatters fills and AddItemToDisplayGroup reads for
        /// every converted value.
        /// </summary>
        protected JobQuantityFormatters formatters = new JobQuantityFormatters();

        public JobBaseViewModel() 
        {
        }

        /// <summary>
        /// Hands all shared services to the base class and keeps only the job service client here.
        /// </summary>
        public JobBaseViewModel(IApplicationState applicationState, IAttributesClient attributesClient, ILocalJobConverterClient localJobConverterClient, IRemoteJobConverterClient remoteJobConverterClient, ILogger logger, IFileSynchronizer fileSync, ITodoSync todoSync, IJobServiceClient jobServiceClient, ICoordinatesApiClient coordinatesAPIClient) 
            : base(applicationState, attributesClient, logger, todoSync, fileSync, localJobConverterClient, remoteJobConverterClient, coordinatesAPIClient)
        {
            this.jobServiceClient = jobServiceClient;
        }

        protected void SetFormatters(XElement displaySettingsElement)
        {
            // A missing display-settings element leaves the current formatter settings as they are
            // rather than resetting them.
            if(displaySettingsElement == null)
            {
                return;
            }

            formatters.DistanceUnit = displaySettingsElement.GetSetting<distUnitsType>("DistanceUnits");
            formatters.HeightUnit = displaySettingsElement.GetSetting<distUnitsType>("HeightUnits");
            formatters.AngleUnits = displaySettingsElement.GetSetting<angleUnitsType>("AngleUnits"); 
            formatters.LatLonUnit = displaySettingsElement.GetSetting<angleUnitsType>("LatitudeLongitudeUnits");
            formatters.AnglePrecision = displaySettingsElement.GetSetting<angleDPs>("AngleDisplayDPs");
            // Distance and coordinate precisions are read as the JXL decimal-place setting text
            // and turned into a precision by the helper. The angle precision, by contrast, is read
            // directly as an enum.
            formatters.DistancePrecision = JobQuantityFormatters.GetPrecisionFromJxlDisplayDPs(displaySettingsElement.GetSetting("DistanceDisplayDPs"));
            formatters.GridCoordinatePrecision = JobQuantityFormatters.GetPrecisionFromJxlDisplayDPs(displaySettingsElement.GetSetting("CoordinateDisplayDPs")); 
        }

        protected async Task<ConnectAttribute> GetJobAttribute(string jobIdentifier, string attributeName)
        {
            // Returns whatever the attributes client gives for this attribute of the job's to-do,
            // which may be null.
            return await attributesClient.GetToDoAttributeAsync(jobIdentifier, attributeName);
        }

        protected async Task<XDocument> GetJxlFromJobService(string jobName, string jobTrnId)
        {
            // The job service addresses projects by its own id, which is derived here from the
            // current project's identifier and location.
            var trnProjectId = jobServiceClient.GetProjectTrnId(CurrentProject.Identifier, CurrentProject.Location);
            var attachmentsList = await jobServiceClient.GetJobAttachmentsList(jobTrnId, trnProjectId, includeDownloadUrl: false);
            // The name is matched case-insensitively on the job name plus .jxl, so job "Survey1"
            // finds "survey1.JXL". A null attachment list gives null and falls through to the
            // final return.
            var jxlAttachment = attachmentsList?.FirstOrDefault(aa => aa.FileName.Equals(jobName+ ".jxl", StringComparison.InvariantCultureIgnoreCase));

            if(jxlAttachment != null)
            {
                var attachmentDetails = await jobServiceClient.GetJobAttachmentDetails(jobTrnId, trnProjectId, jxlAttachment.AttachmentId);
                // The file is downloaded to a uniquely named temporary file in the app data folder
                // so that separate downloads cannot overwrite each other. The file is deleted once
                // it has been parsed.
                var jxlFilePath = Path.Combine(aos.AppDataFolder, Guid.NewGuid().ToString() + ".jxl");
                var downloadSucceeded = await jobServiceClient.DownloadFileAsync(jxlFilePath, attachmentDetails.DownloadUrl);
                if (downloadSucceeded)
                {
                    var jxlDocument = XDocumentHelper.LoadUsingStream(jxlFilePath);
                    File.Delete(jxlFilePath);
                    return jxlDocument;
                }
            }
            // Null means either that no matching .jxl attachment exists or that the download
            // failed; callers cannot tell which.
            return null;
        }

        protected async Task<List<FileAttachment>> GetRemovableFiles()
        {
            // Collects local copies of files referenced by three project attributes (pipeline
            // reference files, job style sheets and job templates), each a comma-separated list of
            // local file ids.
            var removableFiles = new List<FileAttachment>();
            string pipelineRefFileAttributes = await GetProjectAttribute(SettingsData.PipelinesReferenceFilesTag) ?? string.Empty;
            string stylesheetfileattributes = await GetProjectAttribute(SettingsData.JobStyleSheets) ?? string.Empty;
            string templatefileAttributes = await GetProjectAttribute(SettingsData.JobTemplateFileTag) ?? string.Empty;

            // Empty entries are dropped, so "a,,b" gives two ids. The three lists are joined in
            // that order.
            var pipelineRefFileIds = pipelineRefFileAttributes?.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries) ?? new string[0];
            pipelineRefFileIds = pipelineRefFileIds.Concat(stylesheetfileattributes?.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries) ?? new string[0]).ToArray();
            pipelineRefFileIds = pipelineRefFileIds.Concat(templatefileAttributes?.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries) ?? new string[0]).ToArray();
            if (pipelineRefFileIds != null)
            {
                using (var store = new Storage(aos?.CurrentProjectPath))
                {
                    foreach (var localFileId in pipelineRefFileIds)
                    {
                        if (!string.IsNullOrEmpty(localFileId))
                        {
                            var localFile = store.Files.Get(localFileId);
                            // Ids unknown to the store are ignored, and files whose status is
                            // Remote are skipped, so only files with a non-Remote status are
                            // returned.
                            if (!(localFile is null) && localFile.GetStatus() != LocalFileStatus.Remote)
                            {
                                removableFiles.Add(new FileAttachment(localFile));
                            }
                        }
                    }
                }
            }
            return removableFiles;
        }

        protected async Task<XDocument> GetCurrentJobXML(Todo jobToDo)
        {
            // The .jxl attachment is preferred. The .job attachment is used only when no .jxl is
            // attached, and its path is passed to ExportJob to produce the XML.
            var filename = await GetJobFileName(jobToDo);

            var jxlAttached = GetAttachmentDescriptor( jobToDo, filename + ".jxl");
            if (jxlAttached == null)
            {
                var jobAttached = GetAttachmentDescriptor(jobToDo, filename + ".job");

                if (jobAttached != null)
                {
                    string filePath = string.Empty;
                    using (var store = new Storage(aos.CurrentProjectPath))
                    {
                        // The content path is resolved before any pull. If the store has no record
                        // for the file, filePath becomes null and File.Exists returns false.
                        filePath = store.Files.Get(jobAttached.LocalFile.Identifier)?.GetContentPath();
                    }

                    if (!File.Exists(filePath))
                    {
                        // Pulls just this one attachment of the to-do when its content is not on
                        // disk yet.
                        using (var progress = new Progress())
                        {
                            await this.todoSync.PullAttachmentsAsync(base.Host, jobToDo.Identifier, progress, new[] { jobAttached.LocalFile.Id });
                        }
                    }

                    var newJXL = await ExportJob(filePath);
                    return newJXL;
                }
            }
            else
            {
                using (var store = new Storage(aos.CurrentProjectPath))
                {
                    var jobFilePath = store.Files.Get(jxlAttached?.LocalFile?.Identifier)?.GetContentPath();
                    if(!File.Exists(jobFilePath))
                    {
                        using (var progress = new Progress())
                        {
                            await this.todoSync.PullAttachmentsAsync(base.Host, jobToDo.Identifier, progress, new[] { jxlAttached.LocalFile.Id });
                        }
                    }
                    // Checked again after the pull, because a download that failed or was skipped
                    // leaves no file, and the method then returns null.
                    if(File.Exists(jobFilePath))
                    {
                        return XDocumentHelper.LoadUsingStream(jobFilePath);
                    }
                }
            }

            return null;
        }

        protected async Task<string> GetJobFileName(Todo jobToDo)
        {
            if(jobToDo != null)
            {
                var jobFileName = await GetJobAttribute(jobToDo.Identifier, SettingsData.JobAttachmentNameTag);
                // An explicit attachment-name attribute takes priority; otherwise the title is
                // sanitised, so a title "Site: A/B" becomes "Site- A-B" on Windows.
                return string.IsNullOrEmpty(jobFileName?.Value) ? GetValidFileName(jobToDo.Title) : jobFileName.Value;
            }
            // A null to-do gives an empty string rather than null, so callers can still append
            // extensions to it.
            return string.Empty;
        }

        protected async Task<XDocument> LoadOriginalJobXML(Progress progress, Todo jobToDo, string jobFileName)
        {
            XDocument originalJobData = null;

            try
            {
                var jxlAttached = GetAttachmentDescriptor(jobToDo, jobFileName + ".jxl");
                var jobAttached = GetAttachmentDescriptor(jobToDo, jobFileName + ".job");

                if (!string.IsNullOrEmpty(jxlAttached?.LocalFile?.Identifier))
                {
                    using (var store = new Storage(aos.CurrentProjectPath))
                    {
                        var localFile = store.Files.Get(jxlAttached?.LocalFile?.Identifier);
                        // For each file, the earliest-created version with revision 1 is taken as
                        // its first version.
                        var orig =  localFile?.Versions.OrderBy(vv => vv.Created).FirstOrDefault(vv => vv.Revision == 1);
                        var latest = jobAttached?.LocalFile?.Identifier == null ? null : 
                            store.Files.Get(jobAttached?.LocalFile?.Identifier)?.Versions.OrderBy(vv => vv.Created).FirstOrDefault(vv => vv.Revision == 1);
                                                
                        // The .jxl's first version is used only if there is no .job or the .jxl is
                        // at least as new as the .job's first version. For example, jxl at t=5 and
                        // job at t=0 loads the jxl, while a job at t=10 leaves the result null.
                        if (orig != null && (latest == null || orig.Created >= latest.Created))
                        {
                            var filePath = orig.GetContentPath();
                            if (!File.Exists(filePath))
                            {
                                // Pulls that version's content when it is missing locally, then
                                // checks again before loading.
                                await fileSync.PullContentAsync(Host, orig, progress);
                            }
                            if (File.Exists(filePath))
                            {
                                originalJobData = XDocumentHelper.LoadUsingStream(filePath);
                            }
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                // Any failure is logged and null is returned, so callers see an error the same way
                // as a missing original.
                aot.Error("Unexpected error attempting to open original jobXML file", exp);
            }

            return originalJobData;
        }

        protected async Task SaveAssociatedFilesAttribute(string todoIdentifier, string associatedFilesXML)
        {
            ConnectAttribute associatedFilesAttribute = await attributesClient.GetToDoAttributeAsync(todoIdentifier, SettingsData.JobAssociatedFiles);
           
            // The value is written only when the to-do already has the associated-files attribute.
            // Otherwise no attribute is created and the call does nothing.
            if(associatedFilesAttribute!=null)
            {
               await attributesClient.SetToDoAttributeValueAsync(todoIdentifier, associatedFilesAttribute.Id, associatedFilesXML);                  
            }
        }

        protected void AddItemToDisplayGroup(string label, string value, ref IList<LabelValueItem> group, ConversionType conversion = ConversionType.eNone, int? insertAt = null)
        {
            // Items without a label are dropped before any formatting.
            if(string.IsNullOrEmpty(label))
            {
                return;
            }

            // The conversion type chooses which formatter applies the current unit and precision
            // settings to the raw value.
            switch(conversion)
            {
                case ConversionType.eDistance:
                    value = formatters.GetFormattedDistance(value);
                    break;

                case ConversionType.eHeight:
                    value = formatters.GetFormattedHeight(value); ;
                    break;

                case ConversionType.eCoordinate:
                    value = formatters.GetFormattedCoordinate(value);
                    break;

                case ConversionType.eLatitude:
                    value = formatters.GetFormattedLatitude(value);
                    break;

                case ConversionType.eLongitude:
                    value = formatters.GetFormattedLongitude(value);
                    break;

                case ConversionType.eRotation:
                    value = formatters.GetFormattedRotation(value);
                    break;

                case ConversionType.eAzimuth:
                    value = formatters.GetFormattedAzimuth(value);
                    break;

                default:
                    // Unconverted values that parse as invariant-culture numbers are shown in the
                    // current culture, so "1.5" shows as "1,5" under a comma-decimal culture. Text
                    // that is not numeric passes through unchanged.
                    if (InvariantCulture.TryParseDouble(value, out double i))
                    {
                        value = i.ToString(CultureInfo.CurrentCulture);                        
                    }
                    break;
            }
            
            // Empty results and the text "NaN" in any letter case are not added, so an unmeasured
            // value leaves no row.
            if(!string.IsNullOrEmpty(value) && !value.Equals("NaN", StringComparison.InvariantCultureIgnoreCase))
            {
                var currentLabelValue = new LabelValueItem()
                {
                    Name = label,
                    Value = value
                };                

                // insertAt puts the item at that index in the caller's list; without it, the item
                // is appended.
                if(insertAt != null)
                {
                    group.Insert(insertAt.Value, currentLabelValue);
                }
                else
                {
                    group.Add(currentLabelValue);
                }
            }
        }

        protected string ToLabel<T>(T val)
        {
            // A null value gives an empty label.
            if(object.Equals(null, val))
            {
                return string.Empty;
            }
            // Inserts a space before each capital that starts a lower-case run or follows a
            // lower-case letter, but never at the start. So "DistanceUnits" becomes "Distance
            // Units" and "GPSHeight" becomes "GPS Height".
            return Regex.Replace(val.ToString(), "(?<!^)([A-Z][a-z]|(?<=[a-z])[A-Z])", " $1", RegexOptions.Compiled);
        }

        protected AttachmentDescriptor GetAttachmentDescriptor(Todo jobToDo, string descriptorName)
        {
            if(jobToDo == null)
            {
                return null;
            }

            try
            {
                // Names are compared case-insensitively and the first match wins. Exceptions from
                // reading attachments are logged and reported as no match.
                return jobToDo?.GetAttachedFiles(aos.CurrentProjectPath)?.Where(aa => aa.EntityDescriptor.Name.Equals(descriptorName, StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault();
            }
            catch(Exception exp)
            {
                aot.Error("Failed to find job file attachment, " + descriptorName + ", in todo", exp);
                return null;
            }            
        }

        protected IEnumerable<string> GetIdentifiersForAttachedFiles(string jobRemoteId, FileAttachment[] files, bool isjobfile = false)
        {
            LocalFile localFile = null;
            List<string> fileIds = new List<string>();
            foreach (var attachedfile in files)
            {
                // A store is opened for each attachment and closed before the found file is
                // examined.
                using (var store = new Storage(aos.CurrentProjectPath))
                {
                    // For job files, the search covers only the attachments of the to-do with this
                    // remote identifier and needs an exact, case-sensitive name match. Other files
                    // are searched among all project entries of type File, ignoring case.
                    if (isjobfile)
                    {
                        localFile = store.Todos.FirstOrDefault(j=>j.Identifier.Equals(jobRemoteId))?.GetAttachedFiles(store).FirstOrDefault(k=> k.LocalFile.Name.Equals(attachedfile.Name))?.LocalFile;
                    }
                    else
                    {
                        localFile = store.Files.FirstOrDefault(ff => ff.Type == "File" && ff.Name != null && ff.Name.Equals(attachedfile.Name, StringComparison.InvariantCultureIgnoreCase));
                    }
                }

                if (localFile != null)
                {
                    // some times linked file sent for update contains physical path but not its ConnectGuid
                    // that will crash
                    if (Guid.TryParse(localFile.Identifier, out var _))
                    {
                        aot.Warn($"Skipping file add due to absence of valid Identifier. Name={localFile.Name}, Identifier={localFile.Identifier}");
                        continue;
                    }
                    fileIds.Add(localFile.Identifier);
                }
            }
            // Files not found in the store add nothing, so the result can be shorter than the
            // input.
            return fileIds;
        }

        protected void LoadJobFiles(IFileAttachmentSelector attachmentSelector, IFileAdditionHandler additionHandler, Todo jobtodo)
        {
            // The selector is cleared on the UI thread before it is reloaded.
            Application.Current.Dispatcher.Invoke(() => { attachmentSelector.Clear(); });
            using (var store = new Storage(this.aos.CurrentProjectPath))
            {
                // A null to-do, or one whose id is not above zero, leaves the selector empty.
                if (jobtodo?.Id>0)
                {
                    // The to-do is read again from the store so that its attachment list reflects
                    // the current local state rather than the object passed in.
                    var todo = store.Todos.Get(jobtodo.Id);
                    var jobxmlattachment = new List<AttachmentDescriptor>(todo.GetAttachedFiles(store));
                    // The job's own title.jxl and title.job files are excluded, so only supporting
                    // files remain. These are shown as linked and cannot be unlinked here.
                    jobxmlattachment.RemoveAll(att => att.LocalFile.Name.Equals(todo.Title + ".jxl", StringComparison.InvariantCultureIgnoreCase));
                    jobxmlattachment.RemoveAll(att => att.LocalFile.Name.Equals(todo.Title + ".job", StringComparison.InvariantCultureIgnoreCase));

                    var fileattachments = new List<FileAttachment>();
                    jobxmlattachment.ForEach(f => fileattachments.Add(new FileAttachment(f.LocalFile) { IsLinked = true, CanUnlink = false }));
                    attachmentSelector.Add(additionHandler, fileattachments.ToArray());
                }
            }
        }

        protected List<ConnectFilesUI> LoadFxlFiles()
        {
            try
            {
                using (var store = new Storage(this.aos.CurrentProjectPath))
                {
                    // The .fxl extension is matched case-sensitively, so "lib.FXL" is not picked
                    // up.
                    var fxLocalFiles = store.Files?.Where(f => Path.GetExtension(f?.Name)?.Equals(".fxl") ?? false)?.ToList() ?? new List<LocalFile>();

                    var connectfxlfiles = new List<ConnectFilesUI>();
                    fxLocalFiles.ForEach(i => connectfxlfiles.Add(new ConnectFilesUI(new FileAttachment(i), true)));
                    return connectfxlfiles;
                }
            }
            catch (Exception exp)
            {
                // Errors are logged and an empty list is returned instead of throwing.
                aot.Error("Fxl fetch error" + exp.Message);
            }
            return new List<ConnectFilesUI>();
        }

        protected async Task LoadProjectFiles(IFileAttachmentSelector attachmentSelector)
        {
            // Project files are pulled first. Because of ConfigureAwait(false), later steps may
            // run off the UI thread, which is why every selector change goes through the
            // dispatcher.
            await fileSync.PullAsync(base.Host).ConfigureAwait(false);

            Application.Current.Dispatcher.Invoke(() =>
             {
                 attachmentSelector.Clear();
             });

            var refFileAttributes = await GetProjectAttribute(SettingsData.ProjectReferenceFilesTag);
            string pipelineRefFileAttributes = await GetProjectAttribute(SettingsData.PipelinesReferenceFilesTag);

            // Pipeline reference ids that are not also project reference ids are kept, so "a,b,c"
            // minus "b" gives "a","c". Except also removes duplicates.
            IEnumerable<string> refFileIds = pipelineRefFileAttributes?.Split(new char[] { ',' });

            if (!string.IsNullOrEmpty(refFileAttributes))
            {
                refFileIds = refFileIds?.Except(refFileAttributes?.Split(new char[] { ',' }));
            }

            string fxlAttributes = await GetProjectAttribute(SettingsData.FeatureCodeLibrary);

            string wmsAttributes = await GetProjectAttribute(SettingsData.WebMapService);

            await Application.Current.Dispatcher.Invoke(async () =>
            {
                attachmentSelector.Load(refFileIds?.ToArray());

                attachmentSelector.Load(fxlAttributes?.Split(new char[] { ',' }));
                attachmentSelector.Load(wmsAttributes?.Split(new char[] { ',' }));

                attachmentSelector.Files.ForEach(ff =>
                {                    
                    // Coordinate system files are hidden and cannot be unlinked. Every loaded file
                    // starts as not linked, and SetProjectFileLinks can mark it later.
                    ff.IsHidden = Common.Config.CoordinateSystemFileExtensions.Any(xx => xx.Equals(ff.Extension, StringComparison.InvariantCultureIgnoreCase));
                    ff.IsLinked = false;
                    ff.CanUnlink = !Common.Config.CoordinateSystemFileExtensions.Any(xx => xx.Equals(ff.Extension, StringComparison.InvariantCultureIgnoreCase));                    
                });

                await Task.Delay(1);
            });
        }

        protected void SetProjectFileLinks(IFileAttachmentSelector attachmentSelector, XElement environmentElement)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                var associatedFilesElement = environmentElement?.XPathSelectElement("AssociatedFiles");
                // Links are read from the LinkedFiles and ActiveMapFiles file entries plus the
                // FeatureCodeLibrary element. Without an environment element, fileNodes is null.
                var fileNodes = associatedFilesElement?.XPathSelectElements("LinkedFiles/File | ActiveMapFiles/File | FeatureCodeLibrary");

                attachmentSelector.Files.ForEach(file =>
                {
                    // Only feature code, linked-file and map-layer types get a true/false state.
                    // Other files get null, meaning linking does not apply to them, and a null
                    // fileNodes also gives null here.
                    if (Common.Config.FeatureCodeExtensions.Any(xx => xx.Equals(file.Extension, StringComparison.InvariantCultureIgnoreCase)) ||
                    Common.Config.LinkedFileExtensions.Any(xx => xx.Equals(file.Extension, StringComparison.InvariantCultureIgnoreCase)) ||
                        Common.Config.MapLayerExtensions.Any(xx => xx.Equals(file.Extension, StringComparison.InvariantCultureIgnoreCase)))
                    {
                        // A .job node also links the file of the same base name, so node
                        // "survey2.job" marks "survey2.jxl" as linked.
                        file.IsLinked = fileNodes?.Where(node => node.Value != null &&
                          (node.Value.Equals(file.Name, StringComparison.InvariantCultureIgnoreCase) || //Searching for file names such as survey2.jxl and survey2.job
                          (Path.GetExtension(node.Value).Equals(".job", StringComparison.InvariantCultureIgnoreCase) && node.Value.Equals(Path.ChangeExtension(file.Name, "job"), StringComparison.InvariantCultureIgnoreCase)))).Any();
                    }
                    else
                    {
                        file.IsLinked = null;
                    }
                });
            });
        }       

        protected async Task<ProjectBaseViewModel.AddOrUpdateFilesResult> UpdateProjectFiles(Progress progress, IEnumerable<FileAttachment> fxlFileAttachments, IEnumerable<FileAttachment> projectFiles, string connectPath="Configuration")
        {
            // Splits the files into four tagged groups and uploads them all in one
            // AddOrUpdateAndTagFiles call.
            progress?.Report("Setting up Project files...");

            // Feature code libraries always go to the Configuration folder, whatever connectPath
            // is, and are tagged as a multi-file feature code library.
            var fxlFilesToUpload = fxlFileAttachments.Select(aa => new TaggedFile()
            {
                Name = aa.Name,
                FilePath = aa.Path,
                StoreFileLocalId = aa.Id,
                DestinationConnectPath = "Configuration",
                Settings = new SettingsData[] { new SettingsData() { ConnectTag = SettingsData.FeatureCodeLibrary, MultiFile = true } }
            });

            // Web map service files keep their own ConnectPath and get the web map service tag.
            var webmsFilesToUpload = projectFiles.Where(ff => Common.Config.WebMapServiceExtensions.Any(xx => xx.Equals(ff.Extension, StringComparison.InvariantCultureIgnoreCase))).ToArray();
            var webmsToUpload = webmsFilesToUpload.Select(aa => new TaggedFile()
            {
                Name = aa.Name,
                FilePath = aa.Path,
                StoreFileLocalId = aa.Id,
                DestinationConnectPath = aa.ConnectPath,
                Settings = new SettingsData[] { new SettingsData() { ConnectTag = SettingsData.WebMapService, MultiFile = true } }
            });

            var coordinateSystemFilesToUpload = projectFiles.Where(ff => Common.Config.CoordinateSystemFileExtensions.Any(xx => xx.Equals(ff.Extension, StringComparison.InvariantCultureIgnoreCase))).ToArray();

            // One settings object with no tag set is shared by every reference file.
            var refTagSetting = new SettingsData() { MultiFile = true };
            // Reference files are whatever remains after feature code, coordinate system and web
            // map service files are removed, which relies on how FileAttachment compares for
            // equality.
            var refFilesToUpload = projectFiles.Except(fxlFileAttachments).Except(coordinateSystemFilesToUpload).Except(webmsFilesToUpload).Select(aa => new TaggedFile()
            {
                Name = aa.Name,
                FilePath = aa.Path,
                StoreFileLocalId = aa.Id,
                DestinationConnectPath = aa.ConnectPath,
                Settings = new SettingsData[] { refTagSetting }
            });

            // Coordinate system files go to Configuration with the coordinate system tag.
            var coordinateSystemFileToUpload = coordinateSystemFilesToUpload.Select(aa => new TaggedFile()
            {
                Name = aa.Name,
                FilePath = aa.Path,
                StoreFileLocalId = aa.Id,
                DestinationConnectPath = "Configuration",
                Settings = new SettingsData[] { new SettingsData() { ConnectTag = SettingsData.CoordinateSystemFileTag, MultiFile = true } }
            });

            // The Select calls are lazy, so the TaggedFile objects are built only when the upload
            // call enumerates them.
            var filesToUpload = refFilesToUpload.Concat(coordinateSystemFileToUpload).Concat(webmsToUpload).Concat(fxlFilesToUpload);

            return await AddOrUpdateAndTagFiles(progress, filesToUpload, connectPath, true);
        }

        protected void UpdateAssociatedFilesElement(IEnumerable<FileAttachment> filesToLink, XElement associatedFilesElement)
        {
            // associatedFilesElement must already have LinkedFiles and ActiveMapFiles children
            // before new linked or map files are added.
            var fileNodes = associatedFilesElement?.XPathSelectElements("LinkedFiles/File | ActiveMapFiles/File | FeatureCodeLibrary");

            // Computed before any nodes are removed, comparing node text with file names while
            // ignoring case.
            var newMatchingFiles = filesToLink.Where(ff => !fileNodes.Any(nn => nn.Value.Equals(ff.Name, StringComparison.InvariantCultureIgnoreCase))).ToArray();

            // Nodes for files no longer in the list are removed, copying them to an array first so
            // that removal does not change the sequence being enumerated. A linked .jxl stored
            // under its .job name does not match here, so its node is removed and then added again
            // below.
            fileNodes.Where(nn => !filesToLink.Any(ff => ff.Name.Equals(nn.Value, StringComparison.InvariantCultureIgnoreCase))).ToArray().ForEach(r => r.Remove());
      
            newMatchingFiles.ForEach(a =>
            {
                if (Common.Config.FeatureCodeExtensions.Any(xx => xx.Equals(a.Extension, StringComparison.InvariantCultureIgnoreCase)))
                {
                    // SetElementValue replaces the single FeatureCodeLibrary value, so at most one
                    // library is kept.
                    associatedFilesElement.SetElementValue("FeatureCodeLibrary", a.Name);
                }
                else if (Common.Config.LinkedFileExtensions.Any(xx => xx.Equals(a.Extension, StringComparison.InvariantCultureIgnoreCase)))
                {
                    var jxlName = a.Name;
                    // A linked .jxl is recorded under its .job name, so "survey2.jxl" becomes
                    // "survey2.job". This extension check is case-sensitive.
                    if(a.Extension == ".jxl")
                    {
                        jxlName = Path.ChangeExtension(jxlName, "job");
                    }
                    associatedFilesElement.Element("LinkedFiles").Add(new XElement("File", jxlName));
                }
                else if (Common.Config.MapLayerExtensions.Any(xx => xx.Equals(a.Extension, StringComparison.InvariantCultureIgnoreCase)))
                {
                    associatedFilesElement.Element("ActiveMapFiles").Add(new XElement("File", a.Name));
                }
            });
        }

        protected string GetValidFileName(string name)
        {
            var invalidChars = new string(Path.GetInvalidFileNameChars());
            string validName = name;
            invalidChars.ForEach(c =>
            {
                // Each character that is invalid in a file name becomes '-', and then leading and
                // trailing whitespace is trimmed.
                validName = validName.Replace(c, '-');
            });

            return validName?.TrimStart().TrimEnd();
        }

        internal static void ClearInvalidAssignees(IStorage store, Todo todo)
        {
            if (todo?.AssignedTo.Any() == true)
            {
                // Invalid principals are gathered first and removed afterwards, because removing
                // from AssignedTo while iterating over it would break the enumeration.
                var invalid = new List<Principal>();
                foreach (var principal in todo.AssignedTo)
                {
                    var person = store.Persons.Get(principal.Identifier);
                    // A principal is dropped when the store has no person with its identifier, or
                    // when that person's status is "REMOVED".
                    if (person is null || person.Status == "REMOVED")
                    {
                        invalid.Add(principal);
                    }
                }

                invalid.ForEach(a => todo.AssignedTo.Remove(a));
            }
        }

        protected bool UserHasWriteAccess(Todo jobTodo)
        {
            // Needs an open project and an access level exactly equal to "FULL_ACCESS". Any other
            // level, including a different casing, denies write access.
            return ProjectIsOpen && jobTodo != null && "FULL_ACCESS" == todoSync.GetCurrentUserAccessLevel(jobTodo.Identifier);
        }

        protected bool UserHasWriteAccess(JobListItem item)
        {
            if (ProjectIsOpen)
            {
                using var store = new Storage(aos.CurrentProjectPath);
                var user = store.Persons.Get(store.CurrentUserIdentifier);
                // An ADMIN role in any casing grants write access. Otherwise the user must have
                // created the item or be an assignee matched by email.
                if ("ADMIN".Equals(user?.Role, StringComparison.InvariantCultureIgnoreCase))
                {
                    return true;
                }
                return item.CreatedBy.ConnectUserId == user.Identifier || item.Job.IsAssignee(new JobAPIPersonResponse() { Email = user.Email });
            }
            else
            {
                return false;
            }
        }

        protected async Task DetachJobFiles(long todoId, IEnumerable<long> fileIds)
        {
            try
            {
                // The to-do's shared identifier is captured inside the store scope because the
                // later pull needs it after the store is closed.
                string shareTodoId = default;
                using (var store = new Storage(aos.CurrentProjectPath))
                {
                    var task = store.Todos.Get(todoId);
                    shareTodoId = task.Identifier;
                    foreach (var fileId in fileIds)
                    {
                        var file = store.Files.Get(fileId);
                        // File ids that are not found in the store are skipped.
                        if (file != null)
                        {
                            store.Attachments.Unlink(task, file);
                        }
                    }
                }
                // The unlinks so far exist only in the local store, and this push is what sends
                // them on.
                await todoSync.PushAsync(base.Host).ConfigureAwait(false);
                //since405, after unlinking the file, to make primary job sync to other job on update, this pull is needed
                await todoSync.PullAsync(base.Host, shareTodoId).ConfigureAwait(false);
            }
            catch (Exception exp)
            {
                // Errors are logged and not rethrown, so the caller is not told about a failed
                // detach.
                aot.Error("Failed to unlink shared file attachment from other job", exp);
            }
        }
    }
}
