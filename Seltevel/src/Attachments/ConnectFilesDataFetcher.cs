/*
 * Builds a tree of ConnectFilesUI nodes from a tree of Connect entries, and collects flat file
 * lists from the same tree. Results and inputs sit in static fields shared by all calls.
 * GetAllProjectRelatedFiles walks the whole tree to gather every file, the system files and the
 * Configuration folder's children. It also stores the exclusion list that CanDisplay reads, so it
 * has to run before GetConnectUI. GetConnectUI then stores the project and linked attachment
 * lists, builds the display tree recursively and returns the linked nodes through an out list. Map
 * files in one folder are grouped by base name and paired once that folder is built.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Seltevel.Common;
using Seltevel.ProjectSetup;
using Fusion;
using Brimeto.Connect.Data.Models;
using ConnectFilesUI = Seltevel.Attachments.ConnectFilesUI;

namespace Seltevel.Attachments
{
    public static class ConnectFilesDataFetcher
    {
        /// <summary>
        /// Each public call overwrites or clears these static fields, so anything a caller holds
        /// from an earlier call can change after a later one.
        /// </summary>
        private static List<FileAttachment> AllProjectFiles = new List<FileAttachment>();
        private static List<ConnectFiles> SystemFiles = new List<ConnectFiles>();
        private static List<ConnectFiles> ConfigurationFiles = new List<ConnectFiles>();
        private static List<FileAttachment> ProjectFiles;
        private static List<FileAttachment> LinkedFiles;
        private static List<FileAttachment> NonDisplayableFiles;
        private static List<ConnectFilesUI> LinkedConnectFiles = new List<ConnectFilesUI>();

        /// <summary>
        /// Hides entries named exactly "Configuration" or "Pipelines", names ending in a
        /// feature-code or coordinate-system extension, and any entry whose ID appears in the
        /// exclusion list from GetAllProjectRelatedFiles.
        /// </summary>
        public static bool CanDisplay(ConnectFiles file)
        {
            if (file.DisplayName.Equals("Configuration") || file.DisplayName.Equals("Pipelines"))
                return false;
            if (Config.FeatureCodeExtensions.Any(f => file.DisplayName.EndsWith(f)))
                return false;
            if (Config.CoordinateSystemFileExtensions.Any(f => file.DisplayName.EndsWith(f)))
                return false;
            if (NonDisplayableFiles.Any(i => i.Id==file.ID))
                return false;
            return true;
        }

        /// <summary>
        /// The root wrapper gets false for every reference flag; callers use its SubFolders as the
        /// visible tree.
        /// </summary>
        public static ConnectFilesUI GetConnectUI(ConnectUIOptions options, out List<ConnectFilesUI> linkedConnectFiles)
        {
            // root directory should not be shown
            var rootFolderLists = new ConnectFilesUI(options.temp,false,false,false);
            ProjectFiles = options.ProjFiles;
            LinkedFiles = options.LinkedFile;
            // A new list per build, so the out list holds only nodes created by this call.
            LinkedConnectFiles = new List<ConnectFilesUI>();
            SetConnectFilesUI(options?.temp, rootFolderLists,options.canPairMapFiles, options.canLinkAllFiles);
            linkedConnectFiles = LinkedConnectFiles;

            return rootFolderLists;
        }

        private static void SetConnectFilesUI(ConnectFiles connect, ConnectFilesUI connectUI, bool canPairMapFiles = false, bool canLinkAllFiles = false)
        {
            // An entry with no children, including every plain file, adds nothing.
            if (connect.SubFolders.Any())
            {
                // Groups are keyed by base name and built anew for each folder, so a map file only
                // pairs with files in the same folder.
                var pairFiles = new Dictionary<string,List<ConnectFilesUI>>();
                foreach (var i in connect.SubFolders)
                {
                    if (CanDisplay(i))
                    {
                        if (i.IsFolder)
                        {
                            var folder = new ConnectFilesUI(i, false,false, canPairMapFiles)
                            {
                                IsLinkable = false
                            };
                            connectUI?.SubFolders.Add(folder);
                            // canLinkAllFiles is passed as false for nested folders, so it only
                            // widens linkability for files directly under the root entry.
                            SetConnectFilesUI(i, folder, canPairMapFiles,false);

                        }
                        else
                        {
                            var isprojref = ProjectFiles.Any(f => f.Id == i.ID);
                            var islinked = LinkedFiles.Any(f => f.Id == i.ID);
                            var file = new ConnectFilesUI(i, isprojref, islinked, canPairMapFiles)
                            {
                                IsLinkable = canLinkAllFiles||i.IsLinkable
                            };
                            AssignLinksToConnectUI(file, pairFiles, islinked, canPairMapFiles);

                            connectUI?.SubFolders.Add(file);

                        }
                    }
                }

                // Pairing waits until every sibling is in its group, because a map file may come
                // before or after its world file in the listing.
                LinkPairsFromDictionary(pairFiles);
            }
        }

        /// <summary>
        /// When pairing is on and the extension (case-insensitive) is a map extension, the node
        /// becomes unlinkable and joins the group for its base name. For example, "site.tif" and
        /// "site.tfw" both land under "site". Linked nodes are collected whether or not they are
        /// map files.
        /// </summary>
        private static void AssignLinksToConnectUI(ConnectFilesUI temp, IDictionary<string,List<ConnectFilesUI>> pairFiles, bool islinked, bool canPairMapFiles)
        {            
            if (canPairMapFiles && Config.AllMapExtensions.Any(ext=>ext.Equals(System.IO.Path.GetExtension(temp.DisplayName),System.StringComparison.InvariantCultureIgnoreCase)))
            {                   
                temp.IsLinkable = false;
                var filename = System.IO.Path.GetFileNameWithoutExtension(temp.DisplayName);
                if (pairFiles.ContainsKey(filename))
                {
                    pairFiles[filename].Add(temp);
                }
                else
                {
                    pairFiles.Add(filename, new List<ConnectFilesUI> { temp });
                }
                
            }
            if (islinked)
            {
                LinkedConnectFiles.Add(temp);
            }

        }

        /// <summary>
        /// systemfiles and AllFiles are the shared static lists themselves, so the next call clears
        /// and refills them. configurationfiles is a fresh copy.
        /// </summary>
        public static void GetAllProjectRelatedFiles(ConnectFiles file, List<FileAttachment> excludingfiles, out List<FileAttachment> AllFiles, out List<ConnectFiles> systemfiles, out List<ConnectFiles> configurationfiles)
        {
            SystemFiles.Clear();
            AllProjectFiles.Clear();
            ConfigurationFiles.Clear();
            NonDisplayableFiles = excludingfiles;
            // Sets NonDisplayableFiles first, because AddConfigurationFiles filters on it during
            // the walk.
            GetAllProjectFiles(file);
            systemfiles = SystemFiles;
            AllFiles = AllProjectFiles;
            configurationfiles = new List<ConnectFiles>(ConfigurationFiles);

        }

        private static void GetAllProjectFiles(ConnectFiles files)
        {
            if (files.SubFolders.Any())
            {
                foreach (var i in files.SubFolders)
                {
                    if (!i.IsFolder)
                    {
                        // System files stay in AllProjectFiles as well. The exclusion list is not
                        // applied to either list here.
                        if (Config.FeatureCodeExtensions.Any(i.DisplayName.EndsWith) ||
                            Config.CoordinateSystemFileExtensions.Any(i.DisplayName.EndsWith))
                        {
                            SystemFiles.Add(i);
                        }
                        AllProjectFiles.Add(new FileAttachment(i) {IsLinked = false});
                    }
                    else if (i.SubFolders.Any() && i.IsFolder)
                    {
                        // Checks for the "Configuration" folder at every depth before recursing,
                        // so its files also reach AllProjectFiles.
                        AddConfigurationFiles(i);
                        GetAllProjectFiles(i);
                    }
                }

            }
        }

        private static void AddConfigurationFiles(ConnectFiles i)
        {
            if (i.DisplayName.Equals("Configuration"))
            {
                // Takes the direct children, folders included, of a folder named exactly
                // "Configuration", leaving out any whose ID is excluded.
                foreach (var j in i.SubFolders)
                {
                    if (!NonDisplayableFiles.Any(file => file.Id == j.ID))
                    {
                        // Rewrites Path on the source entry itself, not on a copy.
                        j.Path = "\\";
                        ConfigurationFiles.Add(j);
                    }
                }
            }
        }

        /// <summary>
        /// Only a primary map file collects partners. A partner has the same base name
        /// (case-sensitive) and an extension from that map type's reference set. Each partner is
        /// hidden, added to PairedFiles and appended to the label. For example, "site.tif" with
        /// "site.tfw" shows as "site.tif / .tfw".
        /// </summary>
        public static void AttachCorrespondingWorldFile(ConnectFilesUI Uifile,
            ICollection<ConnectFilesUI> worldmaplist, string fileNameOnly)
        {
            var fileext = System.IO.Path.GetExtension(Uifile.DisplayName);
            if (Config.PrimaryMapFileExtensions.Any(i => i.Equals(System.IO.Path.GetExtension(Uifile.DisplayName),
                System.StringComparison.InvariantCultureIgnoreCase)))
            {
                var batchextensions = Config.GetPairmapReferenceExtensions(fileext);
                var foundWorldfiles =
                    worldmaplist?
                        .Where(i => fileNameOnly.Equals(System.IO.Path.GetFileNameWithoutExtension(i.DisplayName)) &&
                                    batchextensions.Contains(System.IO.Path.GetExtension(i.DisplayName)));
                foreach (var i in foundWorldfiles??Enumerable.Empty<ConnectFilesUI>())
                {
                    i.CanShow = false;
                    Uifile.UIDisplayName += " / " + System.IO.Path.GetExtension(i.DisplayName);
                    Uifile.PairedFiles.Add(i);
                }
            }

            // Recomputed on every call and overwriting earlier values. A non-folder whose
            // extension is in AllMapExtensionsExceptDxf is linkable only once it has partners;
            // anything else is linkable.
            Uifile.IsLinkable = !Uifile.IsFolder && Config.AllMapExtensionsExceptDxf.Any(i =>
                                    i.Equals(System.IO.Path.GetExtension(Uifile.DisplayName),
                                        System.StringComparison.InvariantCultureIgnoreCase))
                                    ? Uifile.PairedFiles.Any()
                                    : true;
        }
        
        /// <summary>
        /// Each member of a group is checked against its whole group, with the group key as the
        /// base name to match.
        /// </summary>
        private static void LinkPairsFromDictionary(IDictionary<string,List<ConnectFilesUI>> pairFiles)
        {
            foreach (var i in pairFiles)
            {
                foreach (var file in i.Value)
                {
                    AttachCorrespondingWorldFile(file, i.Value, i.Key);
                }
            }
        }
    }
}
