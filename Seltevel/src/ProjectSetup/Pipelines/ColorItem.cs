using System.Windows.Media;
using FenraLor.Pipelines.API;

namespace Seltevel.ProjectSetup.Pipelines
{
    /// <summary>
    /// A map display colour the pipeline options offer: the colour shown, its name and the pipelines service's value.
    /// </summary>
    public class ColorItem
    {
        /// <summary>
        /// Pairs the WPF colour drawn in the list with the DisplayColors value that is stored in
        /// the options.
        /// </summary>
        public ColorItem(Color color, string name, DisplayColors apiColor)
        {
            Color = color;
            Name = name;
            APIColor = apiColor;
        }

        public Color Color { get; }

        public string Name { get; }

        public DisplayColors APIColor { get; }
    }
}
