using System.Windows.Controls;

namespace Fusion.Features.Panels.Views.Top
{
    /// <summary>
    /// The docking area of the top window edge.
    /// </summary>
    public class TopPanelsView : LayoutPanelView
    {
        /// <summary>
        /// Horizontal, so the panels sit side by side along the top edge.
        /// </summary>
        public TopPanelsView()
            : base(Orientation.Horizontal)
        {
        }
    }
}
