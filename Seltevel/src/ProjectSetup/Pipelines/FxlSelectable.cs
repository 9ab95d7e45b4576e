/*
 * Bindable item with a selection flag and a display name, both of which notify bindings through
 * SetValue; Code is a plain property and raises no notification.
 */
using Fusion;

namespace Seltevel.ProjectSetup.Pipelines
{
    public class FxlSelectable : BindingSource
    {
        private bool isSelected;
        public bool IsSelected
        {
            get => isSelected;
            set => SetValue(ref isSelected, value, nameof(IsSelected));
        }

        private string displayName;
        public string DisplayName
        {
            get => displayName;
            set => SetValue(ref displayName, value, nameof(DisplayName));
        }
        public string Code { get; set; }
    }
}
