namespace Brimeto.Coordinates.Model
{
    /// <summary>
    /// A geodetic position: latitude and longitude in degrees, height in metres.
    /// </summary>
    public class LLH
    {
        /// <summary>
        /// Gets or sets the latitude in degrees
        /// </summary>
        public double Latitude { get; set; }
        /// <summary>
        /// Gets or sets the longitude in degrees
        /// </summary>
        public double Longitude { get; set; }
        /// <summary>
        /// Gets or sets the height in metres
        /// </summary>
        public double Height { get; set; }
        /// <summary>
        /// Gets or sets the kind of position
        /// </summary>
        public LLHType Type { get; set; }

        /// <summary>
        /// Overridden ToString method
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // The numbers use the current culture, so the text can differ between machines. Type
            // is not included.
            return $"{this.Latitude}, {this.Longitude}, {this.Height}";
        }
    }
}
