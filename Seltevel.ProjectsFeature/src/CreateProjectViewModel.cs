/*
 * Holds the name, description and region of a new project. CanCreate needs a non-blank name and a
 * region, and both setters raise its change. SetConfigurationRegions fills Regions and picks a
 * region. Create closes the window with a Project whose Location is the region, and Cancel closes
 * it with null.
 */
using System.Collections.Generic;
using System.Linq;
using Brimeto.Connect.Data.Models;
using Fusion;
using Seltevel.Common;

namespace Seltevel.ProjectsFeature
{
    /// <summary>
    /// The dialog that names a new project and its region; it closes with the project to create, or null.
    /// </summary>
    public class CreateProjectViewModel : WindowViewModel
    {
        private readonly IApplicationState applicationState;
        private string name;
        private string description;
        private string selectedRegion;

        public CreateProjectViewModel(IApplicationState applicationState)
        {
            this.applicationState = applicationState;
        }

        /// <summary>
        /// Starts empty, so bindings see a list before any regions are set.
        /// </summary>
        public IEnumerable<string> Regions { get; private set; } = Enumerable.Empty<string>();

        public string Name
        {
            get { return name; }
            set
            {
                SetValue(ref name, value);
                // CanCreate depends on Name, so its change is raised here; Description needs no
                // such step.
                RaisePropertyChanged(nameof(CanCreate));
            }
        }

        public string Description
        {
            get { return description; }
            set { SetValue(ref description, value); }
        }

        public string SelectedRegion
        {
            get { return selectedRegion; }
            set
            {
                SetValue(ref selectedRegion, value);
                RaisePropertyChanged(nameof(CanCreate));
            }
        }

        public bool CanCreate => !string.IsNullOrWhiteSpace(Name) && !string.IsNullOrEmpty(SelectedRegion);

        /// <summary>
        /// Offers the regions, the user's preferred one first chosen.
        /// </summary>
        public void SetConfigurationRegions(IEnumerable<string> regions)
        {
            Regions = regions.ToList();
            RaisePropertyChanged(nameof(Regions));
            // Regions a, b with preference b selects b; with preference c it selects a; with no
            // regions it selects null, and CanCreate stays false.
            SelectedRegion = Regions.Contains(applicationState.RegionPreference) ? applicationState.RegionPreference : Regions.FirstOrDefault();
        }

        [CommandHandler]
        public void Create()
        {
            // A call while the fields are incomplete does nothing.
            if (CanCreate)
            {
                // Only Name is trimmed; Description goes through as typed.
                Window.Close(new Project { Name = Name.Trim(), Description = Description, Location = SelectedRegion });
            }
        }

        [CommandHandler]
        public void Cancel()
        {
            Window.Close(null);
        }
    }
}
