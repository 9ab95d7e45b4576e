/*
 * Reports whether the bound ConnectFilesUI is already linked in the project. It reads
 * AllProjectFiles from the data context of the ContentControl passed as parameter.
 */
using Seltevel.Attachments;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Data;

namespace Seltevel.Jobs
{
    public class ProjectLinkedFilesConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			bool isLinkable = false;
			if(parameter is ContentControl rootView)
			{
				List<FileAttachment> projectConnectFiles = (rootView.DataContext as ConnectFolderViewModel).AllProjectFiles;
				if(projectConnectFiles != null)
				{
					long connectFileID = ((ConnectFilesUI)value).ID;
					// Both conditions must hold on the same entry. An entry with the right Id but
					// IsLinked false, or a null file list, leaves the result false.
					if(projectConnectFiles.FirstOrDefault<FileAttachment>(file => file.Id == connectFileID && file.IsLinked == true) != null)
					{
						isLinkable = true;
					}
				}
			}
			return isLinkable;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return null;
		}
	}
}
