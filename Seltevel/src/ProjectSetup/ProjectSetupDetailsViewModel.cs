/*
 * Backs the project details page. Edits to the name, description, customer reference and address
 * are written to local Connect storage on a background task and pushed through the host, with a
 * Seltevel_ProjectSave true/false signal before and after each save. The map reports its bounds
 * through SetMapSituation, which restarts a one-shot DispatcherTimer, so only the last change
 * within 700 ms is serialized to a project attribute. Initialize and DoProjectSelected reload the
 * fields from storage, project attributes and the host, going through the public setters.
 * MapSituation is the state shared between map input, storage and reload.
 */
using Seltevel.Common;
using Seltevel.ConnectAPI;
using Seltevel.OtherAPIs;
using Seltevel.ProjectsFeature;
using Seltevel.Utils;
using Fusion;
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Threading;
using Brimeto.Connect.Data;
using Brimeto.Connect.Data.Models;

namespace Seltevel.ProjectSetup
{
    public class ProjectSetupDetailsViewModel : ProjectSetupBaseViewModel
    {
        /// <summary>
        /// Serializes MapSituation to and from the AddressGeometryTag attribute; it stays null when
        /// the designer constructor is used.
        /// </summary>
        private readonly IJsonSerializerUtility jsonSerializer;
        public override string Label { get; } = "Details";
        private string customerReference;
        private string addressName;
        /// <summary>
        /// One-shot debounce timer: each Start leads to a single StoreMapSituationChange call,
        /// because a second Tick handler stops it.
        /// </summary>
        private DispatcherTimer debounceTimer;
        /// <summary>
        /// Last centre set through MapCenter; its longitude and latitude are mirrored into
        /// MapSituation.Center.
        /// </summary>
        private MapControl.Location mapCenter;
        private double mapZoomLevel;

        /// <summary>
        /// Creates only MapSituation, so bindings have an object; the serializer and timer stay
        /// null, so map persistence is not available from this instance.
        /// </summary>
        [Obsolete("For designer")]
        public ProjectSetupDetailsViewModel()
        {
            MapSituation = new MapSituation();
        }

        public ProjectSetupDetailsViewModel(IApplicationState applicationState, IAttributesClient attributesClient, ILogger logger, ITodoSync todoSync,
            IFileSynchronizer fileSync, IJsonSerializerUtility jsonSerializer, ILocalJobConverterClient localJobConverterClient, IRemoteJobConverterClient remoteJobConverterClient, ICoordinatesApiClient coordinatesAPIClient)
            : base(applicationState, attributesClient, logger, todoSync, fileSync, localJobConverterClient, remoteJobConverterClient, coordinatesAPIClient)
        {
            this.jsonSerializer = jsonSerializer;
            MapSituation = new MapSituation();
            // This DispatcherTimer constructor starts the timer and registers
            // StoreMapSituationChange as the first Tick handler; the 2-second interval is replaced
            // with 700 ms before every Start in this class.
            this.debounceTimer = new DispatcherTimer(TimeSpan.FromSeconds(2), DispatcherPriority.Normal, StoreMapSituationChange, Dispatcher.CurrentDispatcher);
            // Registered after the callback, so it runs after StoreMapSituationChange on each Tick
            // and turns the repeating timer into a one-shot.
            this.debounceTimer.Tick += (sender, args) => (sender as DispatcherTimer).Stop();
            // Undoes the constructor's automatic start, so nothing is stored before the map
            // reports a change.
            this.debounceTimer.Stop();
        }

        public string ProjectName
        {
            // Null when there is no project or the project is not a NamedEntity.
            get => (CurrentProject as NamedEntity)?.Name;
            set
            {
                (CurrentProject as NamedEntity).Name = value;
                RaisePropertyChanged(nameof(ProjectName));

                // Signals that a save is running; the continuation below sends false whether the
                // task succeeded or faulted.
                this.Host.Invoke<ProjectSetupBaseViewModel.Seltevel_ProjectSave>(m => m(true));

                Task.Run(() =>
                {
                    // Checked on the background thread; when no project is open, the in-memory
                    // change is kept but nothing is written or pushed.
                    if (ProjectIsOpen)
                    {
                        // A new Storage is opened for each save and disposed before the push is
                        // requested.
                        using (var storage = new Brimeto.Connect.Data.Storage(applicationState.CurrentProjectPath))
                        {
                            storage.Project.Update(this.CurrentProject);
                        }
                        this.Host.Invoke<ProjectsFeature_PushProject>(m => m(applicationState.CurrentProjectPath));
                    }
                }).ContinueWith(t =>
                {
                    this.Host.Invoke<ProjectSetupBaseViewModel.Seltevel_ProjectSave>(m => m(false));
                    // Logs any fault from the save task after the save signal has been cleared.
                    t.LogErrors(log, $"Error saving project name");
                });
            }
        }

        /// <summary>
        /// Unlike ProjectName, the setter writes through CurrentProject without a NamedEntity cast;
        /// the save and push follow the same pattern.
        /// </summary>
        public string ProjectDescription
        {
            get => CurrentProject?.Description;
            set
            {
                CurrentProject.Description = value;
                RaisePropertyChanged(nameof(ProjectDescription));

                this.Host.Invoke<ProjectSetupBaseViewModel.Seltevel_ProjectSave>(m => m(true));

                Task.Run(() =>
                {
                    if (ProjectIsOpen)
                    {
                        using (var storage = new Brimeto.Connect.Data.Storage(applicationState.CurrentProjectPath))
                        {
                            storage.Project.Update(this.CurrentProject);
                        }
                        this.Host.Invoke<ProjectsFeature_PushProject>(m => m(applicationState.CurrentProjectPath));
                    }
                }).ContinueWith(t =>
                {
                    this.Host.Invoke<ProjectSetupBaseViewModel.Seltevel_ProjectSave>(m => m(false));
                    t.LogErrors(log, $"Error saving project description");
                });
            }
        }

        public MapSituation MapSituation { get; set; }

        internal void SetMapSituation(MapControl.Location topLeft, MapControl.Location bottomRight, double zoomLevel)
        {
            // Bounding box order is left longitude, bottom latitude, right longitude, top
            // latitude; e.g. topLeft (lat 52, lon 4) and bottomRight (lat 51, lon 5) give [4, 51,
            // 5, 52].
            MapSituation.BBox = new[] { topLeft.Longitude, bottomRight.Latitude, bottomRight.Longitude, topLeft.Latitude };
            MapSituation.ZoomLevel = zoomLevel;

            // MapIsZoomed reads the zoom level just stored, so bindings are told at once, before
            // the debounced store.
            RaisePropertyChanged(nameof(MapIsZoomed));

            // Debounce the setting of the MapSituation. Changes can be occuring a lot, and storing on the Connect side can take almost a second
            this.debounceTimer.Stop();
            // Stop then Start restarts the countdown: with calls at 0, 300 and 600 ms, the store
            // runs once, at about 1300 ms, with the last bounds.
            this.debounceTimer.Interval = TimeSpan.FromMilliseconds(700);
            this.debounceTimer.Start();
        }

        private async void StoreMapSituationChange(object sender, EventArgs e)
        {
            // Skips storing when no project is open, when MapSituation is null or when zoom is 1
            // or less; a null MapSituation makes the lifted comparison false.
            if (ProjectIsOpen && this.MapSituation?.ZoomLevel > 1)
            {
                // The whole MapSituation, with bounding box, zoom and centre, becomes the
                // attribute value that DoInit and DoProjectSelected read back.
                var mapSituationJson = jsonSerializer.SerializeObject(this.MapSituation);

                await this.SetProjectAttribute(SettingsData.AddressGeometryTag, mapSituationJson);
            }
        }

        public MapControl.Location MapCenter
        {
            get
            {
                return mapCenter;
            }
            set
            {
                // MapSituation.Center is changed only when the value actually changed.
                if (SetValue(ref mapCenter, value, nameof(MapCenter)))
                {
                    if (value == null)
                    {
                        MapSituation.Center = null;
                    }
                    else
                    {
                        // Stored longitude first; DoProjectSelected reads Center[0] as longitude
                        // and Center[1] as latitude.
                        MapSituation.Center = new[] { value.Longitude, value.Latitude };
                    }
                }
            }
        }

        public double MapZoomLevel
        {
            get
            {
                return mapZoomLevel;
            }
            set
            {
                // Does not update MapSituation.ZoomLevel; that value comes only from
                // SetMapSituation or from a reloaded MapSituation.
                SetValue(ref mapZoomLevel, value, nameof(MapZoomLevel));
            }
        }

        public string CustomerReference
        {
            get => customerReference;
            set
            {
                // The save and push run only when the value changed, so assigning the same
                // reference does nothing.
                if (SetValue(ref customerReference, value, nameof(CustomerReference)))
                {
                    this.Host.Invoke<ProjectSetupBaseViewModel.Seltevel_ProjectSave>(m => m(true));

                    Task.Run(() =>
                    {
                        if (ProjectIsOpen)
                        {
                            using (var storage = new Brimeto.Connect.Data.Storage(applicationState.CurrentProjectPath))
                            {
                                // Written to storage and also to the CustomerReferenceTag
                                // attribute below; DoInit falls back to the attribute when storage
                                // has no value, and DoProjectSelected reads only the attribute.
                                storage.SetProjectCustomerReference(this.CustomerReference);
                            }
                            this.Host.Invoke<ProjectsFeature_PushProject>(m => m(applicationState.CurrentProjectPath));

                            this.SetProjectAttribute(SettingsData.CustomerReferenceTag, this.CustomerReference);
                        }
                    }).ContinueWith(t =>
                    {
                        this.Host.Invoke<ProjectSetupBaseViewModel.Seltevel_ProjectSave>(m => m(false));
                        t.LogErrors(log, $"Error saving project customer reference");
                    });
                }
            }
        }

        public string AddressName
        {
            get => addressName;
            set
            {
                // The SetValue result is ignored, so the save path runs even when the value is
                // unchanged.
                SetValue(ref addressName, value, nameof(AddressName));

                this.Host.Invoke<ProjectSetupBaseViewModel.Seltevel_ProjectSave>(m => m(true));

                Task.Run(() =>
                {
                    if (ProjectIsOpen)
                    {
                        using (var storage = new Brimeto.Connect.Data.Storage(applicationState.CurrentProjectPath))
                        {
                            var address = storage.GetProjectAddress();

                            // Only an address already in storage is updated; with no stored
                            // address, the text is not persisted.
                            if (address != null)
                            {
                                // An empty string is stored as null.
                                address.Text = String.IsNullOrEmpty(value) ? null : value;
                                this.Host.Invoke<ProjectsFeature_SetProjectAddress, bool>(m => m(applicationState.CurrentProjectPath, address));
                            }
                        }
                    }
                }).ContinueWith(t =>
                {
                    this.Host.Invoke<ProjectSetupBaseViewModel.Seltevel_ProjectSave>(m => m(false));
                    t.LogErrors(log, $"Error saving project address");
                });
            }
        }

        /// <summary>
        /// Computes the bounding box of the stored address vertices, or returns two nulls when
        /// there is no address.
        /// </summary>
        public (MapControl.Location TopLeft, MapControl.Location BottomRight) GetLocationPointsFromCoordinates()
        {
            MapControl.Location topLeftCoordinates = null;
            MapControl.Location bottomRightCoordinates = null;
            using (var storage = new Brimeto.Connect.Data.Storage(applicationState.CurrentProjectPath))
            {
                var address = storage.GetProjectAddress();
                if (address != null)
                {
                    // The first vertex seeds all four bounds; index 0 is compared as the
                    // horizontal value and index 1 as the vertical one.
                    var left = address.Coordinates[0][0];
                    var top = address.Coordinates[0][1];
                    var right = address.Coordinates[0][0];
                    var bottom = address.Coordinates[0][1];

                    foreach (var vertex in address.Coordinates)
                    {
                        if (vertex[0] < left) left = vertex[0];
                        if (vertex[0] > right) right = vertex[0];
                        if (vertex[1] < top) top = vertex[1];
                        if (vertex[1] > bottom) bottom = vertex[1];
                    }

                    // Minima go into the first point and maxima into the second; e.g. vertices [4,
                    // 51] and [5, 52] give (51, 4) and (52, 5) as constructor arguments.
                    topLeftCoordinates = new MapControl.Location(top, left);
                    bottomRightCoordinates = new MapControl.Location(bottom, right);
                }
            }
            return (topLeftCoordinates, bottomRightCoordinates);
        }

        /// <summary>
        /// Uses the same zoom threshold as StoreMapSituationChange, and is false when MapSituation
        /// is null.
        /// </summary>
        public bool MapIsZoomed => MapSituation?.ZoomLevel > 1;

        protected override void Initialize()
        {
            base.Initialize();

            // DoInit runs on the thread pool; faults are logged by the continuation and are not
            // rethrown to the caller.
            Task.Run(async () => await DoInit().ContinueWith(t => t.LogErrors(log, $"ProjectSetupDetailsViewModel.Initialize fault")));
        }

        private async Task DoInit()
        {
            if (!ProjectIsOpen)
            {
                // These go through the setters, whose tasks skip writing when no project is open.
                CustomerReference = null;
                AddressName = null;
            }
            else
            {
                using (var storage = new Brimeto.Connect.Data.Storage(applicationState.CurrentProjectPath))
                {
                    var address = storage.GetProjectAddress();

                    // Assigning through the setters also starts their save-and-push tasks with the
                    // values just read.
                    CustomerReference = storage.GetProjectCustomerReference();
                    AddressName = address?.Text;
                }

                string mapSituationStr = await GetProjectAttribute(SettingsData.AddressGeometryTag);
                // Without a stored geometry, the current MapSituation is kept.
                if (!string.IsNullOrEmpty(mapSituationStr))
                {
                    MapSituation = jsonSerializer.DeserializeObject<MapSituation>(mapSituationStr);
                }
                if (string.IsNullOrEmpty(CustomerReference))
                {
                    string customerRefStr = await GetProjectAttribute(SettingsData.CustomerReferenceTag);
                    CustomerReference = customerRefStr;
                }
            }
            // Name and description are read from CurrentProject, so bindings are told to re-read
            // them.
            RaisePropertyChanged(nameof(ProjectName), nameof(ProjectDescription));
        }

        protected override async Task DoProjectSelected()
        {
            // The async lambda runs on the UI dispatcher; Invoke returns its Task, and awaiting
            // that Task waits for the whole reload.
            await System.Windows.Application.Current.Dispatcher.Invoke(async () =>
            {
                if (!ProjectIsOpen)
                {
                    CustomerReference = null;
                    AddressName = null;
                }
                else
                {
                    // Here the customer reference comes only from the attribute, not from storage.
                    CustomerReference = await GetProjectAttribute(SettingsData.CustomerReferenceTag);

                    var address = await this.Host.Invoke<ProjectsFeature_GetProjectAddress, ProjectAddress>(m => m(applicationState.CurrentProjectPath));
                    AddressName = address?.Text;

                    string mapSituationStr = await GetProjectAttribute(SettingsData.AddressGeometryTag);
                    if (!string.IsNullOrEmpty(mapSituationStr))
                    {
                        MapSituation = jsonSerializer.DeserializeObject<MapSituation>(mapSituationStr);
                        // Center holds longitude then latitude, as written by the MapCenter
                        // setter.
                        MapCenter = new MapControl.Location()
                        {
                            Longitude = MapSituation.Center[0],
                            Latitude = MapSituation.Center[1]
                        };
                        MapZoomLevel = MapSituation.ZoomLevel;
                    }
                }
                RaisePropertyChanged(nameof(ProjectName), nameof(ProjectDescription));
            });
        }

        /// <summary>
        /// Delegate types passed to Host.Invoke; each signature fixes the arguments and result of
        /// the host call.
        /// </summary>
        private delegate ProjectAddress ProjectsFeature_GetProjectAddress(string projectPath);

        private delegate Task ProjectsFeature_PushProject(string projectPath);

        private delegate Task<bool> ProjectsFeature_SetProjectAddress(string projectPath, ProjectAddress address);
    }
}
