/*
 * Picks a link color name for a binding and ignores the bound value. It returns "Green" when the
 * data context of the ContentControl passed as parameter reports IsJobRelated, and "Orange"
 * otherwise.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;

namespace Seltevel.Jobs
{
    public class LinkColorChangeConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			object isLinkable = false;
			var linkColor = "Orange";
			if(parameter is ContentControl rootView)
			{
				// Throws if the data context is not a ConnectFolderViewModel.
				isLinkable = (rootView.DataContext as ConnectFolderViewModel).ProjectConnectAttachmentConfig.IsJobRelated;
			}

			if((bool)isLinkable)
			{
				linkColor = "Green";
			}

			return linkColor;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return null;
		}
	}
}
