/*
 * Lets the user pick one of the offered licences for a project. Select writes the chosen licence's
 * identifier into Project and closes the dialog with true.
 */
using System.Collections.Generic;
using Brimeto.Connect.Client.Models;
using Fusion;

namespace Seltevel.ProjectsFeature
{
    /// <summary>
    /// The dialog that gives a local project one of the user's licences.
    /// </summary>
    public class LicenseSelectionViewModel : WindowViewModel
    {
        private License selectedLicense;

        public Brimeto.Connect.Data.Models.Project Project { get; set; }

        public IEnumerable<License> Licenses { get; set; }

        public License SelectedLicense
        {
            get { return selectedLicense; }
            set { SetValue(ref selectedLicense, value); }
        }

        [CommandHandler]
        public void Select()
        {
            // If no licence is selected, Select does nothing and the dialog stays open.
            if (SelectedLicense != null)
            {
                Project.LicenseIdentifier = SelectedLicense.Identifier;
                Window.Close(true);
            }
        }
    }
}
