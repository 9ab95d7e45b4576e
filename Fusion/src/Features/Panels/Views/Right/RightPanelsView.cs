using System.Windows.Controls;

namespace Fusion.Features.Panels.Views.Right
{
    /// <summary>
    /// The docking area of the right window edge.
    /// </summary>
    public class RightPanelsView : LayoutPanelView
    {
        /// <summary>
        /// Vertical, so the panels stack down the right edge.
        /// </summary>
        public RightPanelsView()
            : base(Orientation.Vertical)
        {
        }
    }
}
