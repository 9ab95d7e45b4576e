namespace Seltevel.Utils
{
    using System.Globalization;

    /// <summary>
    /// Reads numbers as the JobXML and the services write them.
    /// </summary>
    public static class InvariantCulture
    {
        public static double ParseDouble(this string text)
        {
            return double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        public static bool TryParseDouble(this string text, out double value)
        {
            return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
        }
    }
}
