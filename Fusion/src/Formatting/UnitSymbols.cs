/*
 * Holds the settable texts that formatters write and read for units, special values and
 * separators, each starting at a default symbol. Instances are mutable, so a change to a shared
 * instance affects every formatter that is given it.
 */
namespace Fusion.Formatting
{
    /// <summary>
    /// The texts that formatters write for units and special values.
    /// </summary>
    public class UnitSymbols
    {
        /// <summary>
        /// Gets the symbols with which formatters write numbers alone, without unit symbols.
        /// </summary>
        public static readonly UnitSymbols None = new UnitSymbols();

        /// <summary>
        /// Gets or sets the text for zero; null writes zero as a number.
        /// </summary>
        public string Zero { get; set; }

        /// <summary>
        /// LengthFormatter writes this for NaN and reads as NaN only text equal to it.
        /// </summary>
        public string NaN { get; set; } = "NaN";

        /// <summary>
        /// Written for positive infinity; when reading, both this and PositiveInfinity give
        /// positive infinity.
        /// </summary>
        public string Infinity { get; set; } = "∞";

        public string PositiveInfinity { get; set; } = "+∞";

        public string NegativeInfinity { get; set; } = "-∞";

        /// <summary>
        /// Goes between a number and its unit symbol, and between whole feet and the foot symbol in
        /// inline feet-and-inches text.
        /// </summary>
        public string SeparatorBetweenNumberAndUnitSymbol { get; set; } = " ";

        /// <summary>
        /// Goes between the whole feet and the inches part.
        /// </summary>
        public string SeparatorBetweenFeetAndInches { get; set; } = " ";

        /// <summary>
        /// Defaults to Inline, the enum's first member.
        /// </summary>
        public InchSymbolPlacement InchSymbolPlacement { get; set; }

        public string Metre { get; set; } = "m";

        public string Foot { get; set; } = "ft";

        /// <summary>
        /// Contains the default Foot text, which is why reading looks for this symbol before Foot.
        /// </summary>
        public string USSurveyFoot { get; set; } = "sft";

        /// <summary>
        /// Follows the inches when InchSymbolPlacement is Inline; reading replaces it with a space.
        /// </summary>
        public string Inch { get; set; } = "\"";

        public string Degree { get; set; } = "°";

        public string SquareMillimeter { get; set; } = "mm²";

        public string SquareCentimeter { get; set; } = "cm²";

        public string SquareMeter { get; set; } = "m²";

        public string SquareInch { get; set; } = "in²";

        public string SquareFoot { get; set; } = "ft²";

        public string SquareYard { get; set; } = "yd²";

        public string Newton { get; set; } = "N";

        public string Decanewton { get; set; } = "daN";

        public string Kilonewton { get; set; } = "kN";

        public string PoundForce { get; set; } = "lbf";

        public string KiloPound { get; set; } = "kip";

        public string KilogramForce { get; set; } = "kgf";

        public string Tonne { get; set; } = "t";

        public string TonneCapitalized { get; set; } = "T";

        public string Percent { get; set; } = "%";

        public string Permille { get; set; } = "‰";

        public string KilogramsPerCubicMeter { get; set; } = "kg/m³";

        public string TonsPerCubicMeter { get; set; } = "t/m³";

        public string NewtonsPerCubicMeter { get; set; } = "N/m³";

        public string KilonewtonsPerCubicMeter { get; set; } = "kN/m³";

        public string PoundForcePerCubicFoot { get; set; } = "lbf/ft³";

        public string WarpingMillimeter { get; set; } = "mm⁶";

        public string WarpingCentimeter { get; set; } = "cm⁶";

        public string WarpingInch { get; set; } = "in⁶";

        public string Length4Millimeter { get; set; } = "mm⁴";

        public string Length4Centimeter { get; set; } = "cm⁴";

        public string Length4Inch { get; set; } = "in⁴";
    }
}
