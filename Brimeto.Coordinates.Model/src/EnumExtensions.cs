using System;
using System.Linq;
using System.Reflection;

namespace Brimeto.Coordinates.Model
{
    /// <summary>
    /// This class holds extensions for naming enum values that carry several names.
    /// </summary>
    public static class EnumExtensions
    {
        /// <summary>
        /// Gets the name an enum declares first for the value: the names other versions of a model give the same value follow it,
        /// and <see cref="Enum.ToString()"/> may give any of them.
        /// </summary>
        public static string FirstName(this Enum value)
        {
            // First throws InvalidOperationException when no declared field has this value, for
            // example an undeclared integer cast to the enum.
            return value.GetType().GetFields(BindingFlags.Public | BindingFlags.Static).First(field => field.GetValue(null).Equals(value)).Name;
        }
    }
}
