/*
 * Contract for report stylesheets: downloading a file by id, listing stylesheets grouped by
 * section with an optional search term, and fetching the default pipeline stylesheet.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace Seltevel.OtherAPIs
{
    /// <summary>
    /// The client of the report stylesheet store.
    /// </summary>
    public interface IDriveViewerClient
    {
        Task DownloadFileAsync(string fileId, string downloadPath);

        Task<Dictionary<string, ObservableCollection<StyleSheetFiles>>> GetReportStyleSheetsWithSections(string searchTerm = "");

        Task<List<StyleSheetFiles>> GetDefaultPipelineStyleSheet();
    }
}
