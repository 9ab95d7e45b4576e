using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Brimeto.Coordinates.Model;

namespace Seltevel.OtherAPIs
{
    /// <summary>
    /// The client of the coordinates service: the library of zones, datums and geoids, coordinate systems, transformations and geodata files.
    /// </summary>
    public interface ICoordinatesApiClient
    {
        /// <summary>
        /// In CoordinatesApiClient an unfiltered list is read once and kept; searches and locations
        /// query the service each time.
        /// </summary>
        Task<IEnumerable<ZoneInfo>> ListZonesAsync(string searchText = null, double? latitude = null, double? longitude = null);

        Task<IEnumerable<DatumX>> ListDatumsAsync(string searchText = null, double? latitude = null, double? longitude = null);

        Task<IEnumerable<GeoidX>> ListGeoidsAsync(string searchText = null, double? latitude = null, double? longitude = null);

        /// <summary>
        /// The same as the other overload with no search text.
        /// </summary>
        Task<IEnumerable<GeoidX>> ListGeoidsAsync(double? latitude, double? longitude);

        /// <summary>
        /// Gets the full definition of a datum of the library.
        /// </summary>
        Task<DatumInfo> GetDatumAsync(DatumX datum);

        /// <summary>
        /// Latitude and longitude filter only when both are given.
        /// </summary>
        Task<IEnumerable<CoordinateSystem>> SearchAsync(string searchText, double? latitude, double? longitude, CancellationToken cancellationToken);

        /// <summary>
        /// Gets the coordinate systems of the library used near the location, nearest first.
        /// </summary>
        Task<IEnumerable<CoordinateSystem>> SearchCoordinateSystemsAsync(double? latitude, double? longitude);

        /// <summary>
        /// Files are sent keyed by FirstName() of each key, which must be unique.
        /// </summary>
        Task<CoordinateSystemWithCSIB> CreateAsync(CoordinateSystem coordinateSystem);

        Task<CoordinateSystem> ImportFromJXLDocAsync(string jxl);

        /// <summary>
        /// Gets the JobXML of the coordinate system that a CSIB (base64) describes.
        /// </summary>
        Task<XDocument> GetCoordinateJxlFromID(string csib64);

        Task<double> GetScaleFactorAsync(string coordinateSystemId, LLH llh);

        Task<NEE> GetNEEAsync(string coordinateSystemId, NEEType type, LLH llh);

        Task<LLH> GetLLHAsync(string coordinateSystemId, LLHType type, NEE nee);

        /// <summary>
        /// CoordinatesApiClient returns null, with a warning logged, when the service answers an
        /// error status.
        /// </summary>
        Task<ReferenceFrame> GetReferenceFrame(string referenceFrameId);

        /// <summary>
        /// Gets the size of a geodata file (geoid, grid) of the service; 0 when it has no such file.
        /// </summary>
        Task<long> GetGeodataFileSizeAsync(string fileName);

        /// <summary>
        /// Downloads a geodata file, unless the local copy is newer than the service's.
        /// </summary>
        Task DownloadGeodataFileAsync(string fileName, string localPath, DateTime? localFileTime = null);
    }
}
