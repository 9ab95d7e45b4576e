/*
 * Formats and parses DateTime values using an optional format string, a format provider and a
 * DateTimeStyles setting. It also saves and loads named DateTimeFormatter configurations in a
 * string dictionary, under keys built from NamePrefix plus the formatter name. Parsing is exact
 * when a format string is set and lenient when it is null.
 */
namespace Fusion.Formatting
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;

    public sealed class DateTimeFormatter : Formatter<DateTime>
    {
        public static readonly string NamePrefix = "DateTimeFormatter.";
        public static readonly DateTimeFormatter Default = new DateTimeFormatter();

        public DateTimeFormatter()
            : this(DateTimeStyles.None, null, null)
        {
        }

        /// <summary>
        /// dateTimeStyle is used only when parsing. formatString and formatProvider go to the base
        /// class, and the parameterless constructor passes null for both.
        /// </summary>
        public DateTimeFormatter(DateTimeStyles dateTimeStyle, string formatString, IFormatProvider formatProvider)
            : base(formatString, formatProvider)
        {
            this.DateTimeStyle = dateTimeStyle;
        }

        public DateTimeStyles DateTimeStyle { get; private set; }

        /// <summary>
        /// Builds one formatter per name found under NamePrefix, passing Default.DateTimeStyle
        /// (None) as the style fallback. The result is keyed by the bare name, and duplicate names
        /// make ToDictionary throw.
        /// </summary>
        public static IDictionary<string, DateTimeFormatter> ReadSettings(IDictionary<string, string> settings)
        {
            if (settings == null)
            {
                throw new ArgumentNullException("settings");
            }

            return ReadFormatterNames(NamePrefix, settings)
                .Select(name => new { name, prefixedName = NamePrefix + name })
                .Select(a =>
                    new
                    {
                        a.name,
                        formatter = new DateTimeFormatter(
                            ReadDateTimeStyle(a.prefixedName, settings, Default.DateTimeStyle),
                            ReadFormatString(a.prefixedName, settings),
                            ReadFormatProvider(a.prefixedName, settings))
                    })
                .ToDictionary(e => e.name, e => e.formatter);
        }

        /// <summary>
        /// Writes each formatter under NamePrefix + name, the prefix ReadSettings reads. The style
        /// key is written only when it differs from the default.
        /// </summary>
        public static void WriteSettings(IDictionary<string, DateTimeFormatter> formatters, IDictionary<string, string> settings)
        {
            if (formatters == null)
            {
                throw new ArgumentNullException("formatters");
            }

            if (settings == null)
            {
                throw new ArgumentNullException("settings");
            }

            formatters.ForEach((name, formatter) =>
                {
                    var prefixedName = NamePrefix + name;
                    formatter.WriteFormatString(prefixedName, settings);
                    formatter.WriteFormatProvider(prefixedName, settings);
                    formatter.WriteDateTimeStyle(prefixedName, settings);
                });
        }

        /// <summary>
        /// A null FormatString gives the general date and time format of the provider's culture.
        /// </summary>
        public override string ToString(DateTime value)
        {
            return value.ToString(this.FormatString, this.FormatProvider);
        }

        public override bool TryParse(string text, out DateTime value)
        {
            if (text == null)
            {
                throw new ArgumentNullException("text");
            }

            // Without a format string, any text the provider's culture recognises is accepted.
            // With one, the text must match that pattern exactly. DateTimeStyle applies in both
            // paths; for example, AllowWhiteSpaces lets surrounding spaces through.
            return this.FormatString == null ?
                DateTime.TryParse(text, this.FormatProvider, this.DateTimeStyle, out value) :
                DateTime.TryParseExact(text, this.FormatString, this.FormatProvider, this.DateTimeStyle, out value);
        }

        /// <summary>
        /// The style is read from name + ".DateTimeStyle", the same key WriteDateTimeStyle writes.
        /// </summary>
        private static DateTimeStyles ReadDateTimeStyle(string name, IDictionary<string, string> settings, DateTimeStyles defaultValue)
        {
            return ReadEnum(name + ".DateTimeStyle", settings, defaultValue);
        }

        private void WriteDateTimeStyle(string name, IDictionary<string, string> settings)
        {
            // A style equal to Default's is skipped, so a default formatter adds no key, and
            // ReadSettings passes Default.DateTimeStyle again as the fallback. A flags combination
            // is stored as the comma-separated text that Enum.ToString produces.
            if (this.DateTimeStyle != Default.DateTimeStyle)
            {
                settings[name + ".DateTimeStyle"] = this.DateTimeStyle.ToString();
            }
        }
    }
}
