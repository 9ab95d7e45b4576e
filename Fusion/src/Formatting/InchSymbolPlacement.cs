namespace Fusion.Formatting
{
    /// <summary>
    /// Where a length in feet and inches shows its unit symbols.
    /// </summary>
    public enum InchSymbolPlacement
    {
        /// <summary>
        /// After the feet and after the inches: 12 ft 6 1/2".
        /// </summary>
        Inline,

        /// <summary>
        /// Once, after the inches: 12 6 1/2 ft.
        /// </summary>
        UnitSymbolOnRight
    }
}
