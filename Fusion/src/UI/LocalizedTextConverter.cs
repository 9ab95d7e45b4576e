using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Fusion.UI
{
    /// <summary>
    /// Shows the text of the application's resources that a bound resource key names; a value that names no text is shown as it is.
    /// </summary>
    public class LocalizedTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Looks only in the application's resources. A non-string value passes through, and a
            // key with no string resource, or no application, is shown as the key.
            return value is string key ? Application.Current?.TryFindResource(key) as string ?? key : value;
        }

        /// <summary>
        /// One way only; edits are never written back.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => Binding.DoNothing;
    }
}
