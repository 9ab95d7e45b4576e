using System.Windows.Controls;

namespace Fusion.Features.Panels.Views.Bottom
{
    /// <summary>
    /// The docking area of the bottom window edge.
    /// </summary>
    public class BottomPanelsView : LayoutPanelView
    {
        /// <summary>
        /// Horizontal, so the panels sit side by side along the bottom edge.
        /// </summary>
        public BottomPanelsView()
            : base(Orientation.Horizontal)
        {
        }
    }
}
