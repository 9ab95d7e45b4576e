/*
 * Manages the reference-files page. Its file selector is filled from four comma-separated project
 * attributes, and file additions, deletions and updates are forwarded to the host. SettingsItems
 * lists the same four tags, in the same order, each marked as holding several files.
 */
using Seltevel.Attachments;
using Seltevel.Common;
using Seltevel.ConnectAPI;
using Seltevel.OtherAPIs;
using Fusion;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Seltevel.ProjectSetup
{
    public class ProjectSetupReferenceViewModel : ProjectSetupFileBaseViewModel
    {
        public override string Label { get; } = "Reference";

        public ProjectSetupReferenceViewModel()
        { }

        public ProjectSetupReferenceViewModel(IApplicationState applicationState, IAttributesClient attributesClient, ILogger logger,
            ITodoSync todoSync, IFileSynchronizer fileSync, ILocalJobConverterClient localJobConverterClient,
            IRemoteJobConverterClient remoteJobConverterClient, IFileConflictResolver fileConflictResolver, ICoordinatesApiClient coordinatesAPIClient)
            : base(applicationState, attributesClient, logger, todoSync, fileSync, localJobConverterClient, remoteJobConverterClient, fileConflictResolver, coordinatesAPIClient)
        {
            // Lets the selector add files from Connect; the parameterless constructor leaves this
            // unset.
            this.FileAttachmentSelector.CanAddConnectFiles = true;
        }
        protected override async Task InitFileSelector()
        {
            // Runs on the application dispatcher; awaiting the returned Task waits for all four
            // loads.
            await Fusion.App.Current.Dispatcher.Invoke(async () =>
            {
                // Removes any files already listed before the four loads start.
                if (FileAttachmentSelector?.Files?.Count > 0)
                {
                    FileAttachmentSelector?.Clear();
                }
                string referenceProjectFileStr = await GetProjectAttribute(SettingsData.ProjectReferenceFilesTag);
                // Each attribute holds a comma-separated list, and a missing attribute passes null
                // to Load; the same variable is reused for each tag.
                FileAttachmentSelector.Load(referenceProjectFileStr?.Split(','));
                referenceProjectFileStr = await GetProjectAttribute(SettingsData.FeatureCodeLibrary);
                FileAttachmentSelector.Load(referenceProjectFileStr?.Split(','));
                referenceProjectFileStr = await GetProjectAttribute(SettingsData.CoordinateSystemFileTag);
                FileAttachmentSelector.Load(referenceProjectFileStr?.Split(','));
                referenceProjectFileStr = await GetProjectAttribute(SettingsData.WebMapService);
                FileAttachmentSelector.Load(referenceProjectFileStr?.Split(','));
            });
        }

        protected override Task DoNotify(IEnumerable<long> additions, IEnumerable<long> deletions, IEnumerable<long> updates)
        {
            // ToArray takes a snapshot of each sequence before the host call.
            return Host.Invoke<ProjectSetup_ProjectReferenceFilesChanged>(m => m(additions.ToArray(), deletions.ToArray(), updates.ToArray()));
        }

        private delegate void ProjectSetup_ProjectReferenceFilesChanged(IEnumerable<long> additions, IEnumerable<long> deletions, IEnumerable<long> updates);

        /// <summary>
        /// An iterator, so every enumeration creates fresh SettingsData objects.
        /// </summary>
        public override IEnumerable<SettingsData> SettingsItems
        {
            get
            {
                yield return new SettingsData() { ConnectTag = SettingsData.ProjectReferenceFilesTag, MultiFile = true };
                yield return new SettingsData() { ConnectTag = SettingsData.FeatureCodeLibrary, MultiFile = true };
                yield return new SettingsData() { ConnectTag = SettingsData.CoordinateSystemFileTag, MultiFile = true };
                yield return new SettingsData() { ConnectTag = SettingsData.WebMapService, MultiFile = true };
            }
        }
    }

}
