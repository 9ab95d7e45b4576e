/*
 * Lets the user choose a region from a list supplied through SetConfigurationRegions. SaveAndClose
 * stores the choice as the region preference in the application settings, saves them, and closes
 * the window with true.
 */
using System.Collections.Generic;
using System.Linq;
using Fusion;
using Seltevel.Properties;

namespace Seltevel
{
    /// <summary>
    /// The program's settings: the Connect region new projects are made in.
    /// </summary>
    public class AppSettingsViewModel : WindowViewModel
    {
        public IEnumerable<string> Regions { get; private set; } = Enumerable.Empty<string>();

        /// <summary>
        /// Starts from the stored preference when the view model is created.
        /// </summary>
        public string SelectedRegion { get; set; } = Settings.Default.RegionPreference;

        public void SetConfigurationRegions(IEnumerable<string> regions)
        {
            // The list is copied and a change is announced by hand, because Regions has no
            // notifying setter.
            Regions = regions.ToList();
            RaisePropertyChanged(nameof(Regions));
        }

        [CommandHandler]
        public void SaveAndClose(object parameter)
        {
            Settings.Default.RegionPreference = SelectedRegion;
            Settings.Default.Save();
            Window.Close(true);
        }
    }
}
