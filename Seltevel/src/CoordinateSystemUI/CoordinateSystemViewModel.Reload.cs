/*
 * Reloads the coordinate-system editor from the job XML in InitialJXL and builds suggestions from
 * it. ReloadCoordinateSystem fetches the zone, datum and geoid lists from the coordinates API. It
 * then reads display units, precisions, projection origin values and adjustment types from the
 * XML. Unless the projection is "ScaleOnly", it imports the full system through the API, fills
 * gaps with defaults and positions the map. CreateXmlCoordinateSystem posts the current definition
 * and returns the new id. UpdateSuggestedTransformations ranks datum and geoid suggestions on a
 * worker thread, using SearchProgress to discard stale runs, and resets search state on the UI
 * dispatcher.
 */
using Autofac;
using Seltevel.ConnectAPI;
using Seltevel.Jobs.JobXMLSchema;
using Seltevel.Utils;
using CsvHelper;
using Fusion;
using MapControl;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Xml.XPath;
using Brimeto.Coordinates.Model;
using CoordinateSystem = Brimeto.Coordinates.Model.CoordinateSystem;

namespace Seltevel.CoordinateSystemUI
{
    public partial class CoordinateSystemViewModel : WindowViewModel
    {
        private async Task ReloadCoordinateSystem()
        {
            // The three lists load one after another. Zones must be loaded before the library zone
            // lookup below and before any suggestion update filters on zone defaults.
            Zones = await coordinatesAPIClient.ListZonesAsync();
            Datums = await coordinatesAPIClient.ListDatumsAsync();
            Geoids = await coordinatesAPIClient.ListGeoidsAsync();
            distanceUnit = InitialJXL.Element("JOBFile").GetSetting<distUnitsType>("Environment/DisplaySettings/DistanceUnits");
            heightUnit = InitialJXL.Element("JOBFile").GetSetting<distUnitsType>("Environment/DisplaySettings/HeightUnits");
            distancePrecision = InitialJXL.Element("JOBFile").GetSetting("Environment/DisplaySettings/DistanceDisplayDPs");
            coordinatePrecision = InitialJXL.Element("JOBFile").GetSetting("Environment/DisplaySettings/CoordinateDisplayDPs");
            // These names are raised after the units and precisions are assigned, so bound
            // formatters re-read the new values.
            RaisePropertyChanged("DistanceSymbols", "HeightSymbols", "DistanceFormatter", "HeightFormatter", "CoordinateFormatter", "CoordinateFormatter_9DPs");

            angleUnit = InitialJXL.Element("JOBFile").GetSetting<angleUnitsType>("Environment/DisplaySettings/AngleUnits");
            latlonUnit = InitialJXL.Element("JOBFile").GetSetting<latLongUnitsType>("Environment/DisplaySettings/LatitudeLongitudeUnits");
            RaisePropertyChanged("RotationFormatter", "LatitudeFormatter", "LongitudeFormatter");

            var jxlProjection = InitialJXL.XPathSelectElement("JOBFile/Environment/CoordinateSystem/Projection");
            if (jxlProjection != null)
            {
                // The value is parsed with invariant culture and taken as meters. A missing
                // element leaves the current property value unchanged.
                if (jxlProjection.Element("OriginHeight")?.Value != null)
                    ProjectionOriginHeight = Length.From(
                        InvariantCulture.ParseDouble(jxlProjection.Element("OriginHeight").Value), LengthUnit.Meter);
            }
            if (jxlProjection != null)
            {
                if (jxlProjection.Element("OriginElevation")?.Value != null)
                    ProjectionOriginElevation = Length.From(
                        InvariantCulture.ParseDouble(jxlProjection.Element("OriginElevation").Value), LengthUnit.Meter);
            }

            RaisePropertyChanged("ProjectionOriginHeight", "ProjectionOriginElevation");

            // Settings
            var xsdHorizAdjType =
                InitialJXL.Element("JOBFile")
                    .GetSetting<horizAdjType>("Environment/CoordinateSystem/HorizontalAdjustment/Type");

            // Single throws if the setting's value has no entry in HorizontalAdjustmentTypes, or
            // more than one.
            SelectedHorizontalAdjustmentType = HorizontalAdjustmentTypes.Single(x => x.Key == xsdHorizAdjType);
            // Settings
            var xsdVertAdjType =
                InitialJXL.Element("JOBFile").GetSetting<vertAdjType>("Environment/CoordinateSystem/VerticalAdjustment/Type");
            SelectedVerticalAdjustmentType = GetVerticalAdjustmentType(xsdVertAdjType);
            // Settings
            var xsdLocalSiteType = InitialJXL.Element("JOBFile")
                .GetSetting<localSiteType>("Environment/CoordinateSystem/LocalSite/Type");
            SelectedLocalSiteType = LocalSiteTypes.Single(x => x.Key == xsdLocalSiteType);

            var datumType = InitialJXL.Element("JOBFile").GetSetting<datumType>("Environment/CoordinateSystem/Datum/Type");
            // A missing Projection/Type element yields null, which is not "ScaleOnly", so the
            // import still runs in that case.
            if (InitialJXL.XPathSelectElement("JOBFile/Environment/CoordinateSystem/Projection/Type")?.Value != "ScaleOnly")
            {
                // Send JXL to API and get the coordinate system back
                var cs = await coordinatesAPIClient.ImportFromJXLDocAsync(InitialJXL.ToString());
                if (cs != null)
                {
                    // A ZoneSystemId of -1 means no library zone. SingleOrDefault leaves
                    // libraryZoneInfo null when no zone matches and throws when several do.
                    if (-1 != cs.ZoneSystemId)
                        libraryZoneInfo = Zones.SingleOrDefault(zz => zz.ZoneSystemId == cs.ZoneSystemId);
                    ZoneInfo = cs.ZoneInfo;
                    // LoadDatumInfo is awaited before GeoidInfo and the zone height are set, so
                    // datum state is in place first.
                    await LoadDatumInfo(cs, datumType);
                    GeoidInfo = cs.GeoidInfo;
                    LoadZoneLocationHeight(ZoneInfo);
                    // Load any known files
                    files.AddRange(cs.Files);
                }
            }

            // Fill in the blanks
            if (ZoneInfo == null)
                ZoneInfo = new ZoneInfo
                {
                    ZoneType = (ZoneType) (-1)
                }; // ScaleOnly is a factory thing, but lets not show library zones
            // With no datum, the Unset entry of DatumTypes is selected. If there is no such entry,
            // SingleOrDefault gives null.
            if (DatumInfo == null)
                DatumType = DatumTypes.SingleOrDefault(dd => dd.Key == Brimeto.Coordinates.Model.DatumType.Unset);
            if (GeoidInfo == null)
                GeoidInfo = new GeoidX();

            // The map is set up last because it reads the ZoneInfo filled in above.
            await InitMapSituation();
        }

        private async Task InitMapSituation()
        {
            // The zone origin is used only if extents exist and both coordinates are non-null and
            // non-zero. For example, an origin at latitude 0 falls through to the stored project
            // attribute.
            if (ZoneInfo?.Extents != null && ZoneInfo.OriginLongitude != null && ZoneInfo.OriginLongitude != 0 &&
                ZoneInfo.OriginLatitude != null && ZoneInfo.OriginLatitude != 0)
            {
                MapCenter = new Location {Longitude = ZoneInfo.OriginLongitude.Value, Latitude = ZoneInfo.OriginLatitude.Value};
                MapZoomLevel = 10;
                return;
            }

            // The stored value is JSON for a MapSituation whose Center holds longitude then
            // latitude. If nothing is stored, the map position is left as it was.
            var storedValue = (await attributesClient.GetProjectAttributeAsync(SettingsData.AddressGeometryTag))?.Value;
            if (!string.IsNullOrEmpty(storedValue))
            {
                MapSituation = jsonSerializer.DeserializeObject<MapSituation>(storedValue);
                MapCenter = new Location
                {
                    Longitude = MapSituation.Center[0],
                    Latitude = MapSituation.Center[1]
                };
                MapZoomLevel = MapSituation.ZoomLevel;
            }
        }

        private async Task<string> CreateXmlCoordinateSystem()
        {
            // IsBusy is cleared in the finally block even when the API call throws.
            IsBusy = true;
            try
            {
                var coordinateSystemDefinition = GetCoordinateSystemDefinition();
#pragma warning disable CS0436 // Type conflicts with imported type
                var response = await coordinatesAPIClient.CreateAsync(coordinateSystemDefinition.CoordinateSystem);
#pragma warning restore CS0436 // Type conflicts with imported type
                return response?.CoordinateSystem.Id;
            }
            finally
            {
                IsBusy = false;
            }
        }

        public Task UpdateSuggestedTransformations(bool doSearch, double? searchLat = null, double? searchLon = null)
        {
            // The work runs off the UI thread. It returns early while a search is running or if
            // any of geoid, zone or datum is missing.
            return Task.Run(async () =>
            {
                if (SearchInProgress || GeoidInfo == null || ZoneInfo == null || DatumInfo == null)
                    return;

                // Suggest datums and geoids
                SearchInProgress = doSearch;
                // The new spinner is kept locally and in SearchProgress. If another call replaces
                // SearchProgress before the awaits finish, the check below makes this run return
                // without changing suggestions.
                var searchProgress = SearchProgress = new ProgressSpin("", "Searching...");
                // When doSearch is false, both coordinates are sent as null, so the API is queried
                // without a location.
                var searchDatums = coordinatesAPIClient.SearchCoordinateSystemsAsync(!doSearch ? null : searchLat, !doSearch ? null : searchLon);
                var searchGeoids = coordinatesAPIClient.ListGeoidsAsync(!doSearch ? null : searchLat, !doSearch ? null : searchLon);
                await Task.WhenAll(searchDatums, searchGeoids);
                if (!ReferenceEquals(searchProgress, SearchProgress) || DatumInfo == null || GeoidInfo == null) return;
                var results = searchDatums.Result.ToArray();

                DatumInfo.PopulateReference(Datums);
                var datum = DatumInfo;
                if (datum == null) return;

                // Only datums that are some zone's default are kept, ordered by great-circle
                // distance from the current datum.
                SuggestedDatums = Datums.Where(dd => Zones.Select(zz => zz.DefaultDatumSystemId).Contains(dd.DatumSystemId)).OrderBy(dd => library.GreatCircleDistance(datum, dd)).ToArray();
                var selectedDatum = CoordinateSystemHelper.SelectSuggestions(suggestedDatums, suggestedDatumsLimit, 100);
                // The fallback chain is: the second selected suggestion, else the SuggestedDatums
                // entry at the lowest position in suggestedDatums, else the current DatumInfo.
                var suggestedDescription =
                    selectedDatum.Skip(1).FirstOrDefault() ??
                    SuggestedDatums.OrderBy(dd => Math.Abs(0 - suggestedDatums.IndexOf(dd))).FirstOrDefault() ??
                    DatumInfo;
                var crossCheckedDatums = CoordinateSystemHelper.MergeUnique(selectedDatum, new[] {suggestedDescription}, datalimit: suggestedDatumsLimit + 1);

                // On a search, the id is kept only when exactly one datum survives the
                // cross-check. Otherwise it becomes -1.
                if (doSearch)
                    DatumInfo.DatumSystemId = crossCheckedDatums.Count() == 1 ? crossCheckedDatums.First().DatumSystemId : -1;

                SuggestedDatums = crossCheckedDatums.Union(SuggestedDatums).Distinct().ToArray();
                // Without a search, the first suggestion becomes the current datum. The as-cast
                // yields null if it is not a DatumInfo.
                if (!doSearch) DatumInfo = (SuggestedDatum = SuggestedDatums.FirstOrDefault()) as DatumInfo;

                // This takes the first search result whose geoid is a zone default. It may be
                // null, and it is the reference point for the distance ordering.
                var geoid = results.Select(GeoidInfo.For).FirstOrDefault(gg => Zones.Select(zz => zz.DefaultGeoidSystemId).Contains(gg.GeoidSystemId));
                SuggestedGeoids = Geoids.Where(dd => Zones.Select(zz => zz.DefaultGeoidSystemId).Contains(dd.GeoidSystemId)).OrderBy(dd => library.GreatCircleDistance(geoid, dd)).ToArray();
                var ss = CoordinateSystemHelper.SelectSuggestions(suggestedGeoids, suggestedGeoidsLimit, 50);
                var mergedGeoids = CoordinateSystemHelper.MergeUnique(ss, new[]
                {
                    geoid, geoid,
                    SuggestedGeoids.FirstOrDefault() ?? geoid
                });
                // If merging left exactly one geoid, the search results' geoids, up to the limit,
                // are used instead.
                var mergedGeoidsFallback = mergedGeoids.Count() == 1 ? results.Select(GeoidInfo.For).Take(suggestedGeoidsLimit) : mergedGeoids;
                var merge = CoordinateSystemHelper.MergeUnique(mergedGeoidsFallback, SuggestedGeoids, datalimit: suggestedGeoidsLimit + 1);

                if (doSearch)
                    GeoidInfo.GeoidSystemId = merge.Count() == 1 ? merge.First().GeoidSystemId : -1;

                SuggestedGeoids = merge.Distinct().ToArray();
                if (!doSearch) GeoidInfo = SuggestedGeoid = SuggestedGeoids.FirstOrDefault();
            }).ContinueWith(t =>
            {
                // The continuation runs whether the body succeeded or faulted, and resets the
                // spinner on the UI dispatcher.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    SearchInProgress = false;
                    SearchProgress?.Dispose();
                    SearchProgress = null;
                });
                // GetResult rethrows any exception from the body, so the returned task faults
                // after cleanup.
                t.GetAwaiter().GetResult();
            });
        }
    }
}
