/*
 * Holds a three-axis position whose equality allows each axis a relative difference of one part in
 * 10^8, measured against this instance's value.
 */
namespace Brimeto.Coordinates.Model
{    
    public class Coord
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
        public override bool Equals(object obj)
        {
            if (obj is Coord point)
            {
                // For X = 1000, a difference up to 0.00001 still counts as equal. A zero component
                // must match exactly.
                return this.X.ApproxEqual(point.X, 8) && this.Y.ApproxEqual(point.Y, 8) && this.Z.ApproxEqual(point.Z, 8);
            }
            return false;
        }
        public override int GetHashCode()
        {
            var hashCode = 2127931755;
            hashCode = hashCode * -1521134295 + this.X.GetHashCode();
            hashCode = hashCode * -1521134295 + this.Y.GetHashCode();
            hashCode = hashCode * -1521134295 + this.Z.GetHashCode();
            return hashCode;
        }
    }
}
