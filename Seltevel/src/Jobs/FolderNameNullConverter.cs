/*
 * Shows the project name in place of an empty folder name, taking it from the
 * ConnectFolderViewModel behind the ContentControl passed as parameter; other values pass through
 * unchanged.
 */
using System;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Forms;
using System.Globalization;

namespace Seltevel.Jobs
{
    class FolderNameNullConverter : IValueConverter
    {
        public Object Convert(Object value, Type targetType,
           Object parameter, CultureInfo culture)
        {
            // The cast throws for non-string values, and a DataContext of another type yields
            // null.
            if (string.IsNullOrEmpty((string)value))
            {

                if (parameter is ContentControl contentControl)
                {

                    value = (contentControl.DataContext as ConnectFolderViewModel)?.ProjectName;
                }
            }

            return value;
        }
        public Object ConvertBack(Object value, Type targetType,
            Object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
