namespace Fusion
{
    /// <summary>
    /// Represents warping constant units (length to the sixth power).
    /// </summary>
    public enum WarpingUnit
    {
        Millimeter,
        Centimeter,
        Inch
    }
}
