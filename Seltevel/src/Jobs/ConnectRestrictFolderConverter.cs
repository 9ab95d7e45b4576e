/*
 * Hides items in the connect file tree by converting them to null and otherwise passes them
 * through unchanged. The binding parameter must be a ContentControl whose DataContext is a
 * ConnectFolderViewModel; any other parameter leaves the value as it is.
 */
using Seltevel.Attachments;
using Seltevel.Common;
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Data;

namespace Seltevel.Jobs
{
    public class ConnectRestrictFolderConverter : IValueConverter
    {
        public Object Convert(Object value, Type targetType,
           Object parameter, CultureInfo culture)
        {
            object returnValue = value;

            if (parameter is ContentControl contentControl)
            {
                var folders = (contentControl.DataContext as ConnectFolderViewModel)
                    .ProjectConnectAttachmentConfig.RestrictFolders;
                if(folders != null)
                {
                    string path = ((ConnectFilesUI)value).Path;
                    // The match is a case-insensitive prefix test: restricted folder "\Config"
                    // hides "\Config\a.txt" and also "\Configuration".
                    folders.ForEach(foldernname =>
                    {
                        if (path.StartsWith(foldernname, StringComparison.InvariantCultureIgnoreCase))
                        {
                            returnValue = null;
                        }
                    });
                }
            
                // When there is no root folder display, files whose display name ends in a
                // feature-code or coordinate-system extension are hidden as well; folders are
                // kept.
                if((contentControl.DataContext as ConnectFolderViewModel)
                    .ProjectConnectAttachmentConfig.RootFolderDisplay == null)
                {
                    
                    if (!((ConnectFilesUI)value).IsFolder && 
                        (Seltevel.Common.Config.FeatureCodeExtensions.Any(((ConnectFilesUI)value).DisplayName.EndsWith)
                        || Seltevel.Common.Config.CoordinateSystemFileExtensions.Any(((ConnectFilesUI)value).DisplayName.EndsWith)))
                    {
                        returnValue = null;
                    }
                }
            }


            return returnValue;
        }
        /// <summary>
        /// Conversion is one-way only; converting back yields null.
        /// </summary>
        public Object ConvertBack(Object value, Type targetType,
            Object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
