using System.Windows.Controls;

namespace Fusion.Features.Panels.Views.Left
{
    /// <summary>
    /// The docking area of the left window edge.
    /// </summary>
    public class LeftPanelsView : LayoutPanelView
    {
        /// <summary>
        /// Vertical, so the panels stack down the left edge.
        /// </summary>
        public LeftPanelsView()
            : base(Orientation.Vertical)
        {
        }
    }
}
