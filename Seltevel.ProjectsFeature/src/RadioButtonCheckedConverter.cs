/*
 * Drives a radio button from a bound value. The button is checked when the value equals the
 * converter parameter. Checking writes the parameter back; unchecking leaves the source unchanged.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Seltevel.ProjectsFeature
{
	public class RadioButtonCheckedConverter : IValueConverter
	{

		public object Convert(object value, System.Type targetType, object parameter, CultureInfo culture)
		{

			return value.Equals(parameter);
		}

		public object ConvertBack(object value, System.Type targetType, object parameter, CultureInfo culture)
		{
			if (value.Equals(true))
				return parameter;
			else
				return Binding.DoNothing;
		}
	}
}
