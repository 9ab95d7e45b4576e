/*
 * View model for one selectable, titled entry; IsSelected and Title notify bindings through
 * SetValue, while changes to Index raise no notification.
 */
using Seltevel.Common;
using Fusion;

namespace Seltevel.ProjectSetup.Pipelines
{
    public class JointMappingField : ViewModel
    {
        private bool _isSelected;
        public bool IsSelected
        {
            get => _isSelected;
            set => SetValue(ref _isSelected, value, nameof(IsSelected));
        }

        private string _title;
        public string Title
        {
            get => _title;
            set => SetValue(ref _title, value, nameof(Title));
        }
        public int Index { get; set; }

    }
}
