namespace Seltevel.Utils
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Reflection;
    using System.Xml.Linq;
    using System.Xml.Serialization;
    using System.Xml.XPath;

    /// <summary>
    /// Reads and writes the settings of a JobXML element by path, with enum values by the names JobXML gives them ([XmlEnum]).
    /// </summary>
    public static class XElementExtensions
    {
        /// <summary>
        /// Gets the text of the element at the path; null when there is none.
        /// </summary>
        public static string GetSetting(this XElement element, string path)
        {
            return element?.XPathSelectElement(path)?.Value;
        }

        /// <summary>
        /// Gets the enum value named by the text at the path; the default value when there is none or the name is unknown.
        /// </summary>
        public static TEnum GetSetting<TEnum>(this XElement element, string path) where TEnum : struct
        {
            var text = element.GetSetting(path);
            return Enum.GetValues(typeof(TEnum)).Cast<TEnum>().FirstOrDefault(value => XmlName(value) == text);
        }

        /// <summary>
        /// Gets the option whose key is named by the text at the path; the default when there is none.
        /// </summary>
        public static KeyValuePair<T, string> GetSetting<T>(this XElement element, Dictionary<T, string> options, string path)
        {
            var text = element.GetSetting(path);
            return options.FirstOrDefault(option => XmlName(option.Key) == text);
        }

        /// <summary>
        /// Sets the text at the path, creating the elements on the way; enum values are written by their JobXML names, and null removes the element.
        /// </summary>
        public static void SetSetting(this XElement element, string path, object value)
        {
            var target = element;
            foreach (var name in path.Split('/'))
            {
                target = target.Element(name) ?? Add(target, name);
            }

            if (value == null)
            {
                target.Remove();
            }
            else
            {
                target.Value = XmlName(value);
            }
        }

        private static XElement Add(XElement parent, string name)
        {
            var child = new XElement(name);
            parent.Add(child);
            return child;
        }

        private static string XmlName(object value)
        {
            if (value is Enum)
            {
                var field = value.GetType().GetField(value.ToString());
                return field?.GetCustomAttribute<XmlEnumAttribute>()?.Name ?? value.ToString();
            }

            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }
}
