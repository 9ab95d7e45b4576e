/*
 * Returns true only when the parameter is a ContentControl, the bound file is linkable and its ID
 * matches an Id in the data context's ProjectFiles. Every other case returns false.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Data;

using Seltevel.Attachments;

namespace Seltevel.Jobs
{
    public class ProjectLinkVisibilityConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if(parameter is ContentControl rootView)
			{
				// The value must be a ConnectFilesUI; any other type throws here.
				var connectFile = (ConnectFilesUI)value;
				if (!connectFile.IsLinkable)
					return false;

				var connectProjectFiles = (rootView.DataContext as ConnectFolderViewModel).ProjectFiles;
				if (connectProjectFiles != null)
				{
					return connectProjectFiles.Any(file => file.Id == connectFile.ID);
				}
			}

			return false;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return null;
		}
	}
}
