namespace Brimeto.Coordinates.Model
{
    /// <summary>
    /// A grid position: northing, easting and elevation in metres.
    /// </summary>
    public class NEE
    {
        /// <summary>
        /// There is no Equals override, so two NEE values compare by reference, not by coordinates.
        /// </summary>
        public double Northing { get; set; }

        public double Easting { get; set; }

        public double Elevation { get; set; }

        /// <summary>
        /// Gets or sets the kind of position
        /// </summary>
        public NEEType Type { get; set; }
    }
}
