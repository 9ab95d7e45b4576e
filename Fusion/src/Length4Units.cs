namespace Fusion
{
    /// <summary>
    /// Represents units of length to the fourth power.
    /// </summary>
    public enum Length4Units
    {
        /// <summary>
        /// Units in which a length to the fourth power is given, such as mm⁴.
        /// </summary>
        Millimeter,
        Centimeter,
        Inch
    }
}
