// Replacement of the Brimeto Connect data SDK: each project's entities are kept in its folder (.storage) and synchronised with the service folder.
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;

namespace Brimeto.Connect.Data.Models
{
    public class Project : NamedEntity
    {
        public string Description { get; set; }

        public string Location { get; set; }

        public string LicenseIdentifier { get; set; }

        public string AccessLevel { get; set; }

        public Person CreatedBy { get; set; }

        public ProjectSettings Settings { get; set; } = new ProjectSettings();

        public ProjectStatistics Statistics { get; set; } = new ProjectStatistics();

        /// <summary>
        /// Reads the project's image from the given file.
        /// </summary>
        /// <returns>The image, or null when the file does not exist.</returns>
        public Task<BitmapImage> GetImageAsync(string imagePath)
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
