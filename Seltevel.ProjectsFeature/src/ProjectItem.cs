/*
 * Wraps a stored Project as a bindable entry for the project library. The constructor copies
 * names, dates, region and access data, decides editability by reading the current user's role
 * from storage in the project folder, and loads a thumbnail. Setters go through SetValue, and when
 * a value changes they also announce the display-only properties derived from it, such as
 * formatted dates and icon or tooltip keys. IsInRegion and IsTextSearchMatch answer the library's
 * filters.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Media.Imaging;
using Seltevel.Common;
using Fusion;
using Newtonsoft.Json;
using Brimeto.Connect.Data;
using Brimeto.Connect.Data.Models;

namespace Seltevel.ProjectsFeature
{
    public class ProjectItem : BindingSource
    {
        public string Identifier { get; set; }
        public long LocalIdentifier { get; set; }

        /// <summary>
        /// Maps each state to a geometry resource key. ProjectStateIcon indexes this table
        /// directly, so a state missing here throws KeyNotFoundException.
        /// </summary>
        private static readonly Dictionary<ProjectState, string> ProjectStateIcons = new Dictionary<ProjectState, string> {
            {ProjectState.LocalAndCloud, "Geometry.Check"},
            {ProjectState.CloudOnly, "Geometry.DownloadFromCloud"},
            {ProjectState.LocalOnly, "Geometry.UploadToCloud"},
            {ProjectState.RemovedRemotely, "Geometry.Alert"},
            {ProjectState.UserRemoved, "Geometry.Alert"},
            {ProjectState.Uninitialized, "Geometry.Alert" }
        };

        /// <summary>
        /// Tooltip resource keys per state, read by ProjectStateToolTip the same way, so this table
        /// and the icon table need the same set of states.
        /// </summary>
        private static readonly Dictionary<ProjectState, string> ProjectStateTooltips = new Dictionary<ProjectState, string> {
            {ProjectState.LocalAndCloud, "Projects.LocalAndCloud.Tooltip"},
            {ProjectState.CloudOnly, "Projects.CloudOnly.Tooltip"},
            {ProjectState.LocalOnly, "Projects.LocalOnly.Tooltip"},
            {ProjectState.RemovedRemotely, "Projects.RemovedFromCloud"},
            {ProjectState.UserRemoved, "Projects.UserRemoved"},
            {ProjectState.Uninitialized, "Projects.Uninitialized.Tooltip"}
        };

        private static readonly Dictionary<bool, string> FavIconTooltips = new Dictionary<bool, string> {
            {true, "Projects.Favorite.Tooltip"},
            {false, "Projects.AddFavorite.Tooltip"}
        };

        #region Private Fields

        private bool visible;
        private bool editable;
        private bool canSynchronize;
        private bool locked;
        private bool isFavorite;
        private ProjectState projectState;
        private bool isSynchronizing;
        private string name;
        private string description;
        private DateTime lastVisited;
        private DateTime modified;
        private BitmapImage projectImage;
        private readonly IApplicationState applicationState;

        #endregion

        #region Constructors

        /// <summary>
        /// Sets only the flags, leaving the dates at DateTime.MinValue and ProjectFolder null, so
        /// no image or storage lookup happens.
        /// </summary>
        [Obsolete("For design time purposes only.")]
        public ProjectItem()
        {
            Visible = true;
            CanSynchronize = true;
            Editable = true;
            applicationState = new DesignTimeApplicationState();
        }

        public ProjectItem(Project project, string projectFolder, IApplicationState appState, bool haveConnectivity)
        {
            applicationState = appState;

            Name = project.Name;
            Description = project.Description;
            // Without a last-visited value the field stays DateTime.MinValue, which
            // LastVisitedDate shows as "-" and LastVisitedTime as empty.
            if (project.Statistics.LastVisited != null)
                LastVisited = project.Statistics.LastVisited.Value.DateTime.ToLocalTime();
            if (project.Statistics.Updated != null)
                Modified = project.Statistics.Updated.Value.DateTime.ToLocalTime();
            Created = project.Created.LocalDateTime;
            CreatedBy = project.CreatedBy;
            Region = project.Location;
            Identifier = project.Identifier;
            LocalIdentifier = project.Id;
            ProjectFolder = projectFolder;

            // Order matters here. ProjectFolder is set above because CurrentUserIsAdmin opens
            // storage there, and Editable reads IsLocked, so a locked project is never editable
            // whatever the role.
            IsLocked = project.AccessLevel == "NO_ACCESS";
            Editable = !IsLocked && CurrentUserIsAdmin();

            // Synchronization is offered only if connectivity was present when the item was built;
            // the setter can change it later.
            CanSynchronize = haveConnectivity;
            Visible = true;

            // Needs ProjectFolder, and blocks until the UI thread has loaded the image.
            SetProjectImage();
        }

        #endregion

        #region Public Properties

        public string Name
        {
            get { return name; }
            set { SetValue(ref name, value); }
        }

        public string Description
        {
            get { return description; }
            set { SetValue(ref description, value); }
        }

        public DateTime LastVisited
        {
            get { return lastVisited; }
            set {
                // SetValue reports whether the value changed, so the two formatted views are
                // refreshed only on a real change.
                if (SetValue(ref lastVisited, value))
                {
                    RaisePropertyChanged("LastVisitedDate", "LastVisitedTime");
                }
            }
        }

        public string LastVisitedDate
        {
            // Uses the current culture's short date pattern, while MinValue marks a project that
            // was never visited.
            get { return lastVisited == DateTime.MinValue ? "-" : lastVisited.ToString("d", CultureInfo.CurrentCulture); }
        }

        public string LastVisitedTime
        {
            get { return lastVisited == DateTime.MinValue ? string.Empty : lastVisited.ToString("t", CultureInfo.CurrentCulture); }
        }

        public DateTime Modified
        {
            get { return modified; }
            // Raises the formatted date and time names on every assignment, even when the value is
            // unchanged.
            private set { SetValue(ref modified, value);
                RaisePropertyChanged("ModifiedDate", "ModifiedTime");
            }
        }

        public string ModifiedDate
        {
            get
            {
                return modified == DateTime.MinValue ? "-" : modified.ToString("d", CultureInfo.CurrentCulture);
            }
        }

        public string ModifiedTime
        {
            get
            {
                return modified == DateTime.MinValue ? string.Empty : modified.ToString("t", CultureInfo.CurrentCulture);
            }
        }

        public bool Visible
        {
            get { return visible; }
            set { SetValue(ref visible, value); }
        }

        public bool Editable
        {
            get { return editable; }
            set { SetValue(ref editable, value); }
        }

        public bool IsFavorite
        {
            get { return isFavorite; }
            // The tooltip key follows the flag: true gives the favorite tooltip, false the
            // add-favorite one.
            set { if (SetValue(ref isFavorite, value)) { RaisePropertyChanged("FavoriteIconTooltip"); } }
        }

        public string FavoriteIconTooltip
        {
            get { return FavIconTooltips[IsFavorite]; }
        }
        
        public BitmapImage ProjectImage
        {
            get { return projectImage; }
            set { SetValue(ref projectImage, value); }
        }

        public bool CanSynchronize {
            get { return canSynchronize; }
            set { SetValue(ref canSynchronize, value); }
        }

        public ProjectState ProjectState
        {
            get
            {
                return projectState;
            }
            set
            {
                // Refreshes the derived icon and tooltip keys and ShowRemoveIcon only when the
                // state actually changes.
                if (SetValue(ref projectState, value))
                {
                    RaisePropertyChanged("ProjectStateIcon", "ProjectStateToolTip", nameof(ShowRemoveIcon));
                }
            }
        }

        public string ProjectStateIcon
        {
            get
            {
                return ProjectStateIcons[ProjectState];
            }
        }

        public bool IsSynchronizing
        {
            get {  return isSynchronizing; }
            set { SetValue(ref isSynchronizing, value); }
        }

        public string ProjectStateToolTip
        {
            get
            {
                return ProjectStateTooltips[ProjectState];
            }
        }

        public bool IsLocked
        {
            get { return locked; }
            set { SetValue(ref locked, value); }
        }

        /// <summary>
        /// Has no notification of its own when Editable or IsLocked changes; bindings see a new
        /// value only when ProjectState changes.
        /// </summary>
        public bool ShowRemoveIcon
        {
            get { return Editable && !IsLocked; }
        }

        public DateTime Created { get; private set; }
        public Person CreatedBy { get; set; }
        public string Region { get; private set; }
        public string ProjectFolder { get; set; }
        #endregion

        #region Public Methods

        public void SetProjectImage()
        {
            string filePath = Path.Combine(ProjectFolder, Constants.ProjectImageName);
            // Dispatcher.Invoke runs the load synchronously on the UI thread, so the BitmapImage
            // belongs to that thread and the caller waits for the file read.
            Application.Current.Dispatcher.Invoke(() => ProjectImage = GetProjectImage(filePath));
        }

        public bool IsInRegion(string region)
        {
            // "all" (exact and lowercase) matches every item; otherwise case is ignored, so "EU"
            // matches "eu". Region must be non-null unless the filter is "all".
            return region == "all" || Region.Equals(region, StringComparison.InvariantCultureIgnoreCase);
        }

        public bool IsTextSearchMatch(String searchText)
        {
            // Null or empty text matches everything. Otherwise the text is trimmed and searched
            // case-insensitively, so "  north " matches "Northgate", and whitespace-only text
            // trims to empty and also matches.
            return string.IsNullOrEmpty(searchText) || Name.IndexOf(searchText.Trim(), StringComparison.OrdinalIgnoreCase) >= 0;
        }

        public override string ToString()
        {
            return Name + " : " + Identifier;
        }

        #endregion


        #region Private methods

        private BitmapImage GetProjectImage(string localFilePath = null)
        {
            BitmapImage bmp = new BitmapImage();
            // A missing or zero-length file falls back to the default image embedded under the
            // Resources namespace. If that resource is absent, the uninitialized BitmapImage is
            // returned.
            if (localFilePath == null || !IsValidFile(localFilePath))
            {
                using (Stream stream = typeof(ProjectItem).Assembly.GetManifestResourceStream("Seltevel.ProjectsFeature.Resources." + Constants.DefaultProjectImageName))
                {
                    if (stream != null)
                    {
                        bmp.BeginInit();
                        // OnLoad decodes the whole image during EndInit, so the stream can be
                        // disposed when the using block ends.
                        bmp.CacheOption = BitmapCacheOption.OnLoad;
                        bmp.StreamSource = stream;
                        bmp.EndInit();
                    }
                }
            }
            else
            {
                using (var projectImageStream = File.OpenRead(localFilePath))
                {
                    bmp.BeginInit();
                    bmp.CacheOption = BitmapCacheOption.OnLoad; //fix to release the file
                    bmp.StreamSource = projectImageStream;
                    bmp.EndInit();
                }
            }
            return bmp;
        }

        private bool IsValidFile(string localFilePath)
        {
            if (localFilePath == null || !File.Exists(localFilePath))
            {
                return false;
            }

            var imageFileInfo = new FileInfo(localFilePath);
            if (imageFileInfo.Length == 0)
            {
                return false;
            }
            return true;
        }

        private bool CurrentUserIsAdmin()
        {
            // Storage is opened for each call and disposed right after, and the user is looked up
            // by the current-user identifier that the storage holds.
            using (var storage = new Storage(ProjectFolder))
            {
                var user = storage.Persons.Get(storage.CurrentUserIdentifier);
                // A missing user yields null, which does not equal "ADMIN", so the user is treated
                // as a non-admin.
                return user?.Role == "ADMIN";
            }
        }

        #endregion
    }
}
