/*
 * Bindable holder for a collection of FXL file items and the one selected from it; replacing
 * either raises change notification under its property name.
 */
using System.Collections.Generic;
using Fusion;
using Seltevel.Attachments;

namespace Seltevel.Jobs
{
    public class FxlParam : BindingSource
    {
        private ConnectFilesUI selectedFxlFile;
        private ICollection<ConnectFilesUI> fxlFiles = new List<ConnectFilesUI>();
        public ICollection<ConnectFilesUI> FxlFiles
        {
            get { return fxlFiles; }
            set { SetValue(ref fxlFiles, value, "FxlFiles"); }
        }

        public ConnectFilesUI SelectedFxlFile
        {
            get => selectedFxlFile;
            set
            {
                SetValue(ref selectedFxlFile, value, "SelectedFxlFile");
            }
        }
    }
}
