/*
 * Refreshes the coordinate-system pickers from a text and latitude/longitude search. When doSearch
 * is true, it first appends the matching standard systems. It then rebuilds the zone, datum and
 * geoid lists. Each selected item is captured before its list is re-fetched and unioned back in
 * afterwards, so the current choice stays available in the new list. Union drops duplicates
 * according to each type's equality.
 */
using Fusion;
using Brimeto.Coordinates.Model;
using FenraLor.Pipelines;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using Seltevel.OtherAPIs;
using System.Windows;

namespace Seltevel.CoordinateSystemUI
{
    public partial class CoordinateSystemViewModel : WindowViewModel
    {
        public enum EntryMethod
        {
            LLH,
            NEH
        }

        private async Task Search(bool doSearch = true)
        {
            if (doSearch)
            {
                IEnumerable<CoordinateSystem> systems = await coordinatesAPIClient.SearchAsync(SearchText, searchLat, searchLon, SearchProgress.CancellationToken);
                if (systems != null && systems.Any())
                {
                    {
                        StandardSystemItem[] items = systems.Select(cs => new StandardSystemItem(cs)).ToArray();
                        // StandardSystems is updated through the dispatcher, and AddRange appends,
                        // so results from earlier searches are not cleared here.
                        Application.Current.Dispatcher.Invoke(() => { StandardSystems.AddRange(items); });
                    }
                }
                RaisePropertyChanged("StandardSystems");
            }

            var sel_zone = SelectedZone;
            Zones = await coordinatesAPIClient.ListZonesAsync(SearchText, searchLat, searchLon);

            // Restore selections.
            if (sel_zone != null) Zones = Zones.Union(new ZoneInfo[] { sel_zone });
            
            var sel_datum = SelectedDatum;
            var datums = await coordinatesAPIClient.ListDatumsAsync(SearchText, searchLat, searchLon);
            // A second, unfiltered datum query supplies datums that support neither 2D nor 3D
            // corrections, and these are added whatever the search text.
            var yes_localgeoid = await coordinatesAPIClient.ListDatumsAsync(null);
            var legacy_datums = yes_localgeoid.Where(d => !d.m_bSupports2DCorrections && !d.m_bSupports3DCorrections);
            Datums = datums.Union(legacy_datums);
            if (sel_datum != null) Datums = Datums.Union(new DatumX[] { sel_datum });

            var sel_geoid = SelectedGeoid;
            IEnumerable<GeoidX> geoids = await coordinatesAPIClient.ListGeoidsAsync(SearchText, searchLat, searchLon);
            var no_localgeoid = await coordinatesAPIClient.ListGeoidsAsync(null);
            // Geoids whose identifier starts with "LocalGeoid" are taken from the unfiltered list
            // and always added to the search results.
            var local_geoids = no_localgeoid.Where(g => g.Identifier.StartsWith("LocalGeoid"));
            Geoids = geoids.Union(local_geoids);
            if (sel_geoid != null) Geoids = Geoids.Union(new GeoidX[] { sel_geoid });
        }
    }
}
