namespace Seltevel.Common
{
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.Linq;
    using Seltevel.Common.Utils;

    /// <summary>
    /// The program's endpoints and keys, from the appSettings of its configuration file, and its rules on file types.
    /// </summary>
    public static class Config
    {
        public static string TIDAuthorityUri => Setting(nameof(TIDAuthorityUri));

        /// <summary>
        /// Gets the Connect service; environment variables in it are expanded.
        /// </summary>
        public static string ConnectAPI => Setting(nameof(ConnectAPI));

        public static string ConnectRegions => Setting(nameof(ConnectRegions));

        public static string ConnectApp => Setting(nameof(ConnectApp));

        public static string EcomWebPortal => Setting(nameof(EcomWebPortal));

        public static string CurrentVersion => Setting(nameof(CurrentVersion));

        /// <summary>
        /// Gets the feed that announces the program's updates.
        /// </summary>
        public static string UpdateFeed => Setting(nameof(UpdateFeed));

        public static string AnalyticsServiceURL => Setting(nameof(AnalyticsServiceURL));

        public static string AnalyticsAPIKey => Setting(nameof(AnalyticsAPIKey));

        public static string AnalyticsAppName => Setting(nameof(AnalyticsAppName));

        public static string JobServiceAPI => Setting(nameof(JobServiceAPI));

        public static string JobConverterAPI => Setting(nameof(JobConverterAPI));

        public static string PipelinesAPI => Setting(nameof(PipelinesAPI));

        public static string CoordinatesAPI => Setting(nameof(CoordinatesAPI));

        public static string EmailAPI => Setting(nameof(EmailAPI));

        /// <summary>
        /// Gets the address the feedback window writes to.
        /// </summary>
        public static string FeedbackEmail => Setting(nameof(FeedbackEmail));

        /// <summary>
        /// Gets the online help, where the help topics are pages.
        /// </summary>
        public static string OnlineHelp => Setting(nameof(OnlineHelp));

        public static string GeoIPAPI => Setting(nameof(GeoIPAPI));

        public static string DriveViewerAPI => Setting(nameof(DriveViewerAPI));

        public static string BrimetoMapsTilesAPI => Setting(nameof(BrimetoMapsTilesAPI));

        public static string BrimetoMapsApiKey => Setting(nameof(BrimetoMapsApiKey));

        /// <summary>
        /// Gets the program's registration with the sign-in service.
        /// </summary>
        public static TpaasApplicationSettings TIDApplicationCredential => new TpaasApplicationSettings
        {
            Name = Setting("TIDName"),
            ConsumerKey = Setting("TIDConsumerKey"),
            ConsumerSecret = Setting("TIDConsumerSecret"),
            AppName = Setting("TIDAppName"),
            CallbackUri = Setting("TIDCallbackUri")
        };

        public static string[] FeatureCodeExtensions { get; } = { ".fxl" };

        public static string[] CoordinateSystemFileExtensions { get; } = { ".csd", ".ggf", ".cdg", ".pjg", ".sgf", ".rtd" };

        public static string[] WebMapServiceExtensions { get; } = { ".wms", ".wmts" };

        public static string[] LinkedFileExtensions { get; } = { ".csv", ".txt", ".job", ".jxl", ".dc", ".rxl", ".ttm", ".dtm", ".xml", ".ifc" };

        /// <summary>
        /// The world file of each raster image of the map, which places the image; a .wld file places any of them.
        /// </summary>
        private static readonly Dictionary<string, string> WorldFiles = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { ".tif", ".tfw" }, { ".tiff", ".tfw" }, { ".jpg", ".jgw" }, { ".jpeg", ".jgw" },
            { ".png", ".pgw" }, { ".bmp", ".bpw" }, { ".sid", ".sdw" }, { ".ecw", ".eww" }
        };

        public static string[] PrimaryMapFileExtensions { get; } = WorldFiles.Keys.ToArray();

        public static string[] AllWorldFileExtensions { get; } = WorldFiles.Values.Distinct().Concat(new[] { ".wld" }).ToArray();

        public static string[] AllMapExtensionsExceptDxf { get; } = PrimaryMapFileExtensions.Concat(AllWorldFileExtensions).ToArray();

        public static string[] AllMapExtensions { get; } = AllMapExtensionsExceptDxf.Concat(new[] { ".dxf" }).ToArray();

        public static string[] MapLayerExtensions { get; } = AllMapExtensions.Concat(new[] { ".shp", ".kml", ".kmz" }).ToArray();

        /// <summary>
        /// Gets the tally files a pipeline merges.
        /// </summary>
        public static string[] MergeFileExtensions { get; } = { ".csv" };

        /// <summary>
        /// Gets the files the program keeps in a project's Configuration folder.
        /// </summary>
        public static string[] SystemFiles { get; } = FeatureCodeExtensions.Concat(CoordinateSystemFileExtensions).Concat(WebMapServiceExtensions).ToArray();

        /// <summary>
        /// Gets the names (in lower case) that the program keeps for itself in a project's folder.
        /// </summary>
        public static string[] ReservedFileNames { get; } = { ".storage", "projectimage.png" };

        /// <summary>
        /// Determines whether a file of the extension is a system file.
        /// </summary>
        public static bool IsSystemFile(string extension)
        {
            return SystemFiles.Contains(extension, StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Gets the world file extensions that pair with a raster image extension.
        /// </summary>
        public static string[] GetPairmapReferenceExtensions(string extension)
        {
            return WorldFiles.TryGetValue(extension ?? string.Empty, out var worldFile) ? new[] { worldFile, ".wld" } : new string[0];
        }

        private static string Setting(string key)
        {
            var value = ConfigurationManager.AppSettings[key];
            return value == null ? null : Environment.ExpandEnvironmentVariables(value);
        }
    }
}
