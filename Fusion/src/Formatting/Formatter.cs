/*
 * Base for formatters that pair a format string and provider with ToString and TryParse, plus
 * helpers that keep formatter settings in a string dictionary. Readers of a single setting take
 * the full key stem (prefix and name) and return null or the given default when the key is
 * missing. Writers add a key only when the setting is present or differs from a default, so
 * reading back what was written gives the same formatter.
 */
namespace Fusion.Formatting
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;

    /// <summary>
    /// Writes and reads values of a type; its settings are kept under "&lt;Prefix&gt;&lt;name&gt;.&lt;Property&gt;" keys, written only when they differ from the defaults.
    /// </summary>
    public abstract class Formatter<T>
    {
        protected Formatter(string formatString, IFormatProvider formatProvider)
        {
            this.FormatString = formatString;
            this.FormatProvider = formatProvider;
        }

        public string FormatString { get; private set; }

        public IFormatProvider FormatProvider { get; private set; }

        public abstract string ToString(T value);

        public abstract bool TryParse(string text, out T value);

        /// <summary>
        /// Gets the names of the formatters whose settings are kept under the prefix.
        /// </summary>
        protected static IEnumerable<string> ReadFormatterNames(string prefix, IDictionary<string, string> settings)
        {
            // Keeps keys with at least one character between the prefix and the next dot, and
            // takes that span as the name. With prefix "Formats.", the keys "Formats.Length.Unit"
            // and "Formats.Length.FormatString" give "Length" once.
            return settings.Keys
                .Where(key => key.StartsWith(prefix, StringComparison.Ordinal) && key.IndexOf('.', prefix.Length) > prefix.Length)
                .Select(key => key.Substring(prefix.Length, key.IndexOf('.', prefix.Length) - prefix.Length))
                .Distinct()
                .ToList();
        }

        protected static string ReadFormatString(string name, IDictionary<string, string> settings)
        {
            return settings.TryGetValue(name + ".FormatString", out var formatString) ? formatString : null;
        }

        protected static IFormatProvider ReadFormatProvider(string name, IDictionary<string, string> settings)
        {
            // The stored text is a culture name, and GetCultureInfo throws for a name it does not
            // know.
            return settings.TryGetValue(name + ".FormatProvider", out var culture) ? CultureInfo.GetCultureInfo(culture) : null;
        }

        protected static TEnum ReadEnum<TEnum>(string key, IDictionary<string, string> settings, TEnum defaultValue) where TEnum : struct
        {
            return settings.TryGetValue(key, out var text) && Enum.TryParse(text, out TEnum value) ? value : defaultValue;
        }

        protected void WriteFormatString(string name, IDictionary<string, string> settings)
        {
            if (this.FormatString != null)
            {
                settings[name + ".FormatString"] = this.FormatString;
            }
        }

        protected void WriteFormatProvider(string name, IDictionary<string, string> settings)
        {
            // Only CultureInfo providers are stored, by name; any other provider is not written
            // and reads back as null.
            if (this.FormatProvider is CultureInfo culture)
            {
                settings[name + ".FormatProvider"] = culture.Name;
            }
        }
    }
}
