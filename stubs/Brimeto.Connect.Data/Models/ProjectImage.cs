// Replacement of the Brimeto Connect data SDK: each project's entities are kept in its folder (.storage) and synchronised with the service folder.
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;

namespace Brimeto.Connect.Data.Models
{
    /// <summary>
    /// Reads a project's image (kept apart from <see cref="Project"/>, whose serialisation must not need the imaging library).
    /// </summary>
    public static class ProjectImage
    {
        /// <returns>The image, or null when the file does not exist.</returns>
        public static Task<BitmapImage> GetImageAsync(this Project project, string imagePath)
        {
            if (!File.Exists(imagePath))
            {
                return Task.FromResult<BitmapImage>(null);
            }

            var image = new BitmapImage();
            image.BeginInit();
            image.CacheOption = BitmapCacheOption.OnLoad;
            image.UriSource = new Uri(imagePath);
            image.EndInit();
            image.Freeze();
            return Task.FromResult(image);
        }
    }
}
