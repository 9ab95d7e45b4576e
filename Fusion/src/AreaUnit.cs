namespace Fusion
{
    /// <summary>
    /// Represents area measurement units.
    /// </summary>
    public enum AreaUnit
    {
        /// <summary>
        /// Square millimeter.
        /// </summary>
        SquareMillimeter,
        /// <summary>
        /// Square centimeter.
        /// </summary>
        SquareCentimeter,
        /// <summary>
        /// Square meter.
        /// </summary>
        SquareMeter,
        /// <summary>
        /// Square inch.
        /// </summary>
        SquareInch,
        /// <summary>
        /// Square foot.
        /// </summary>
        SquareFoot,
        /// <summary>
        /// Square yard.
        /// </summary>
        SquareYard
    }
}
