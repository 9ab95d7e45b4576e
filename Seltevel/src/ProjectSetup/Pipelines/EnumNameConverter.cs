using System;
using System.Globalization;
using System.Windows.Data;
using Brimeto.Coordinates.Model;

namespace Seltevel.ProjectSetup.Pipelines
{
    /// <summary>
    /// Shows an enum value by the name its enum declares first, as the value carries the names of other versions too.
    /// </summary>
    public class EnumNameConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Values that are not enums pass through unchanged.
            return value is Enum enumValue ? enumValue.FirstName() : value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // One-way only: a two-way binding throws here.
            throw new NotSupportedException();
        }
    }
}
