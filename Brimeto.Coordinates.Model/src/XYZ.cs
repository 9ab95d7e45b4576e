namespace Brimeto.Coordinates.Model
{
    /// <summary>
    /// A cartesian position
    /// </summary>
    public class XYZ : Coord
    {
    }
}
