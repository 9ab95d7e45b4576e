/*
 * Shortens a folder name to fit a label's width by keeping only its tail behind "...". It expects,
 * in order, the name, the Label whose font is measured and the available width as a double. Any
 * failure falls back to the name as given.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace Seltevel.Jobs
{
    public class RelationalConverter : IMultiValueConverter
	{
		public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
		{
			try
			{
				string folderName = values[0] as string;

				Label label = values[1] as Label;
				var pixellength = new FormattedText(
							"G",
							CultureInfo.InvariantCulture,
							FlowDirection.LeftToRight,
							label.FontFamily.GetTypefaces().First(),
							label.FontSize,
							label.Foreground,
							VisualTreeHelper.GetDpi(label).PixelsPerDip).Width;
				var fullPixelLength = new FormattedText(
							 folderName,
							 CultureInfo.InvariantCulture,
							 FlowDirection.LeftToRight,
							 label.FontFamily.GetTypefaces().First(),
							 label.FontSize,
							 label.Foreground,
							 VisualTreeHelper.GetDpi(label).PixelsPerDip).Width;

				double totalLength = (double)values[2];


				// Characters kept are the width minus padding, divided by the width of one "G",
				// less 3, clamped between 0 and the name length. Example: 300 wide with "G" at 8
				// pixels gives (300-60)/8 = 30, minus 3 = 27 characters kept.
				var divisions = Math.Max(0, Math.Min(folderName.Length, (int)((totalLength - 60) / pixellength) - 3));

				if (fullPixelLength + 60 > totalLength)//60 for "normal padding"
				{
					return "..." + folderName.Substring(folderName.Length - divisions);
				}
				else return folderName;
			}
			catch(Exception)
			{
				// A missing label, a non-double width or a null name ends up here; the name, or an
				// empty string, is shown unshortened.
				return (values.Length > 0 ? values[0] as string : null) ?? string.Empty;
			}
		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
		{
			return null;
		}
	}
}
