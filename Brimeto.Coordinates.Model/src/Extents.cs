using System;

namespace Brimeto.Coordinates.Model
{
    /// <summary>
    /// A box in degrees. When MinLon is greater than MaxLon the box crosses the ±180 meridian, and
    /// MidPoint and PointIsInside handle that case.
    /// </summary>
    public class Extents : ICloneable
    {
        public double MinLat { get; set; }
        public double MinLon { get; set; }
        public double MaxLat { get; set; }
        public double MaxLon { get; set; }
        /// <summary>
        /// Approximate the area in kilometers squared
        /// </summary>
        /// <remarks>
        /// This is a very crude approximation.  We can look into a better approximation (e.g. Lambert’s formula or Vincenty’s formula) if we need to
        /// </remarks>
        /// <returns></returns>
        public double ApproximateArea()
        {
            // Height is measured along MinLon and width along MinLat, so the product treats the
            // box as a rectangle on the sphere.
            double heightKM = HaversineDistance(new LLH { Latitude = MinLat, Longitude = MinLon }, new LLH { Latitude = MaxLat, Longitude = MinLon });
            double areaKmSquared = HaversineDistance(new LLH { Latitude = MinLat, Longitude = MinLon }, new LLH { Latitude = MinLat, Longitude = MaxLon }) * heightKM;
            // A zero width or height, such as a single point, reports double.MaxValue rather than
            // 0.
            if (0 != areaKmSquared) return areaKmSquared;
            return double.MaxValue;
        }
        /// <summary>
        /// Gets the distance from the center of this extents to a certain point in KM
        /// </summary>
        /// <param name="point">The point to which we are trying to measure distance</param>
        /// <returns>The distance from the center of these extents to the specified point</returns>
        public double ProximityToMidPoint(LLH point)
        {
            return HaversineDistance(point, this.MidPoint);
        }

        /// <summary>
        /// Overridden ToString method
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return this.MidPoint.ToString();
        }

        /// <summary>
        /// Gets the midpoint of the Extents
        /// </summary>
        private LLH MidPoint
        {
            get
            {
                var lat = (this.MaxLat + this.MinLat) / 2.0;
                var lon = (this.MaxLon + this.MinLon) / 2.0;
                // Example: MinLon 175 and MaxLon -165 give (175 - 165 + 360) / 2 = 185, which
                // wraps to -175.
                if (MinLon > MaxLon)
                {
                    // We are straddling the international dateline... special calculation needed...
                    lon = (MinLon + MaxLon + 360) / 2.0;
                    if (lon > 180) lon -= 360;
                }
                return new LLH
                {
                    Latitude = lat,
                    Longitude = lon
                };
            }
        }
        /// <summary>
        /// Calculates the haversine distance between two points in KM
        /// </summary>
        /// <param name="pt1">first point</param>
        /// <param name="pt2">second point</param>
        /// <returns>distance in KM</returns>
        private double HaversineDistance(LLH pt1, LLH pt2)
        {
            var φ1 = ToRadians(pt1.Latitude);
            var φ2 = ToRadians(pt2.Latitude);
            var lon1 = ToRadians(pt1.Longitude);
            var lon2 = ToRadians(pt2.Longitude);
            // hav(θ) = (1 - cos θ) / 2, which is the same as sin²(θ/2).
            Func<double, double> haversine = (theta) => (1 - Math.Cos(theta)) / 2;
            const double diameterOfEarthInKM = 12742.0176;

            var a = haversine(φ2 - φ1) + Math.Cos(φ1) * Math.Cos(φ2) * haversine(lon2 - lon1);
            // Rounding can push a just above 1 for near-antipodal points, and without the clamp
            // Asin would return NaN.
            var c = Math.Asin(Math.Sqrt(Math.Min(1, a)));
            // Diameter times c equals 2R·asin(√a), the haversine distance.
            var distance = diameterOfEarthInKM * c;
            return distance;
        }
        /// <summary>
        /// Converts degrees to radians
        /// </summary>
        /// <param name="x"></param>
        /// <returns></returns>
        private double ToRadians(double x)
        {
            return x * Math.PI / 180.0;
        }

        /// <summary>
        /// Returns a clone of these extents
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            return new Extents()
            {
                MinLat = this.MinLat,
                MinLon = this.MinLon,
                MaxLat = this.MaxLat,
                MaxLon = this.MaxLon
            };
        }

        /// <summary>
        /// Overridden Equals method
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            if (obj is Extents extents)
            {
                // Each bound is matched relative to this box's value at 8 places, so a bound of
                // exactly 0 must match exactly.
                return this.MinLat.ApproxEqual(extents.MinLat, 8)
                    && this.MinLon.ApproxEqual(extents.MinLon, 8)
                    && this.MaxLat.ApproxEqual(extents.MaxLat, 8)
                    && this.MaxLon.ApproxEqual(extents.MaxLon, 8);
            }
            return false;
        }
        /// <summary>
        /// Overriden GetHashCode method
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // Equal boxes must share a hash, and the tolerance in Equals cannot be hashed. Every
            // Extents therefore hashes alike, and hashed lookups fall back to Equals.
            return 259173628;
        }

        /// <summary>
        /// Determines if the specified point is within the extents
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        public bool PointIsInside(LLH point)
        {
            if (MinLon <= MaxLon)
            {
                // A simple comparison of the latitude and longitude
                return point.Longitude >= MinLon && point.Longitude <= MaxLon
                    && point.Latitude >= MinLat && point.Latitude <= MaxLat;
            }
            // The min... max... logic goes out the window because this
            // range straddles the international dateline...
            var longitudeInRange = point.Longitude >= MinLon && point.Longitude <= 180 ||
            point.Longitude >= -180 && point.Longitude <= MaxLon;
            // Both longitude tests are inclusive, so a point on either bound or on ±180 counts as
            // inside.
            return point.Latitude >= MinLat && point.Latitude <= MaxLat && longitudeInRange;

        }
    }
}
