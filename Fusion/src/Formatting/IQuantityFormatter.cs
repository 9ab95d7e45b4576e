namespace Fusion.Formatting
{
    /// <summary>
    /// Writes a quantity of any kind with the unit symbols given.
    /// </summary>
    public interface IQuantityFormatter
    {
        string ToString(object value, UnitSymbols symbols);

        /// <summary>
        /// The out value is object, so a quantity of value type comes back boxed.
        /// </summary>
        bool TryParse(string text, UnitSymbols symbols, out object value);
    }
}
