/*
 * Shows and edits the coordinate system kept under a job's XML Environment element for a view.
 * Read-only properties pull settings from the CoordinateSystem child by path and turn them into a
 * header string and label/value groups; a few setters and two commands write back. Setting
 * EnvironmentElement, or any change under its DisplaySettings child, refreshes the formatters and
 * raises change notices for the derived properties through RaiseAllChanged, which also rebuilds
 * the datum group on a background task. After the definition dialog returns a result,
 * UpdateCoordinateSystemElement rebuilds the Ellipsoid, Projection, LocalSite, Datum and
 * adjustment children through a chain of private mapping helpers. ResetToScaleOnly copies the
 * embedded template's scale-only system over the current one.
 */
using Seltevel.CoordinateSystemUI;
using Seltevel.ConnectAPI;
using Seltevel.Utils;
using Seltevel.OtherAPIs;
using Fusion;
using Fusion.Formatting;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Xml.Linq;
using System.Xml.XPath;
using Seltevel.Common;
using Seltevel.Jobs.JobXMLSchema;
using Brimeto.Coordinates.Model;

namespace Seltevel.Jobs
{
    public class JobCoordinateSystemViewModel : JobBaseViewModel
    {
        /// <summary>
        /// Backing store for EnvironmentElement; every coordinate-system read and write below goes
        /// through its CoordinateSystem child.
        /// </summary>
        private XElement environmentElement;
        /// <summary>
        /// Not computed on read like the other groups: SetDatumGroupsAsync fills it, because
        /// building it may await a reference-frame lookup.
        /// </summary>
        private IEnumerable<LabelValueItem> datumGroupItems;

        /// <summary>
        /// Parameterless constructor for the designer; it leaves the base services unset, so
        /// Host-dependent work such as the datum group is skipped when Host is null.
        /// </summary>
        [Obsolete("For XAML designer")]
        public JobCoordinateSystemViewModel()
        {
        }

        public JobCoordinateSystemViewModel(IApplicationState applicationState, IAttributesClient attributesClient, ILocalJobConverterClient jobConverterClient, IRemoteJobConverterClient remoteJobConverterClient,
            ILogger logger, IFileSynchronizer fileSync, ITodoSync todoSync, Common.JobService.IJobServiceClient jobServiceClient, ICoordinatesApiClient coordinatesApiClient) : base(applicationState, attributesClient, jobConverterClient, remoteJobConverterClient, logger, fileSync, todoSync, jobServiceClient, coordinatesApiClient)
        {
        }

        public bool IsReadOnly { get; set; }

        
        /// <summary>
        /// Root of all data shown here; the CoordinateSystem and DisplaySettings properties are
        /// read from its children on each access, so nothing else needs to be reassigned when it
        /// changes.
        /// </summary>
        public XElement EnvironmentElement
        {
            get => this.environmentElement;
            set
            {
                // The refresh runs only when SetValue returns true and the new value is non-null;
                // assigning null stores null but leaves the formatters and the bound values as
                // they were.
                if (this.SetValue(ref this.environmentElement, value, nameof(EnvironmentElement)) && value != null)
                {
                    if (this.DisplaySettingsElement != null)
                    {
                        // Removing the handler before adding it keeps a single subscription on
                        // this DisplaySettings element when it is seen again, so one edit is not
                        // handled twice.
                        this.DisplaySettingsElement.Changed -= new EventHandler<XObjectChangeEventArgs>(this.DisplaySettingsElement_Changed);
                        this.DisplaySettingsElement.Changed += new EventHandler<XObjectChangeEventArgs>(this.DisplaySettingsElement_Changed);
                    }

                    // Formatters are rebuilt before the change notices so bound values such as
                    // ProjectHeight are re-read with the new display settings.
                    this.SetFormatters(this.DisplaySettingsElement);
                    this.RaiseAllChanged();
                }
            }
        }

        /// <summary>
        /// LINQ to XML raises Changed on ancestors too, so an edit to any descendant of
        /// DisplaySettings lands here and repeats the setter's refresh.
        /// </summary>
        private void DisplaySettingsElement_Changed(object sender, XObjectChangeEventArgs e)
        {
            this.SetFormatters(this.DisplaySettingsElement);
            this.RaiseAllChanged();
        }

        /// <summary>
        /// Null when no environment is set or it has no CoordinateSystem child; most readers below
        /// test for this and return an empty string or list.
        /// </summary>
        public XElement CoordinateSystemElement => this.EnvironmentElement?.Element("CoordinateSystem");

        public XElement DisplaySettingsElement => this.EnvironmentElement?.Element("DisplaySettings");

        /// <summary>
        /// Builds a multi-line summary. With no zone name and a UnitedKingdomNationalGrid
        /// projection it reads "Projection: Local site", then the north and east grid files, then
        /// "Datum: ..." and an optional geoid line.
        /// </summary>
        public string CoordinateSystemHeader
        {
            get
            {
                if (this.CoordinateSystemElement == null)
                    return string.Empty;

                StringBuilder header = new StringBuilder();

                // Scale-only systems show just two lines, e.g. Scale "1.0002" gives "Scale-only
                // system" and "Scale: 1.0002"; no datum or geoid line is added in this branch.
                if (this.HasScaleOnlyCoordinateSystem)
                {
                    header.AppendLine("Scale-only system");
                    header.Append(string.Format("Scale: {0}", this.ScaleFactor));
                }
                else
                {
                    projectionType projectionType = this.CoordinateSystemElement.GetSetting<projectionType>("Projection/Type");
                    datumType datumType = this.CoordinateSystemElement.GetSetting<datumType>("Datum/Type");
                    var projectionString = this.CoordinateSystemElement?.GetSetting("ZoneName");

                    // When both projection and datum are absent the header is one line, though a
                    // geoid line can still follow it.
                    if (projectionType == projectionType.NoProjection && datumType == datumType.NoDatum)
                    {
                        header.Append("No projection / no datum");
                    }
                    else
                    {
                        // UpdateCoordinateSystemElement removes ZoneName when the definition has
                        // no zone info, which is what produces the "Local site" wording.
                        header.AppendLine("Projection: " + (projectionString ?? "Local site"));

                        // Only these four projection types add a file or area line; every other
                        // type goes straight to the datum line.
                        switch (projectionType)
                        {
                            case projectionType.UnitedKingdomNationalGrid:
                                header.AppendLine("North grid: " + this.CoordinateSystemElement.GetSetting("Projection/NorthGridFile"));
                                header.AppendLine("East grid: " + this.CoordinateSystemElement.GetSetting("Projection/EastGridFile"));
                                break;

                            case projectionType.ProjectionGrid:
                                header.AppendLine("Grid: " + this.CoordinateSystemElement.GetSetting("Projection/ProjectionGridFile"));
                                break;

                            case projectionType.SnakeGrid:
                                header.AppendLine("Snake grid: " + this.CoordinateSystemElement.GetSetting("Projection/SnakeGridParameterFile"));
                                break;

                            case projectionType.Denmark:
                                header.AppendLine("Area: " + this.ToLabel(this.CoordinateSystemElement.GetSetting<denmarkAreaType>("Projection/Area")));
                                break;
                        }

                        // An empty or missing DatumName falls back to the label of the Datum/Type
                        // enum.
                        var datumString = this.CoordinateSystemElement.GetSetting("DatumName");
                        header.Append("Datum: " + (!string.IsNullOrEmpty(datumString) ? datumString : this.ToLabel(datumType)));
                    }

                    // The geoid line is preceded by AppendLine, so the result never ends with a
                    // trailing newline.
                    var geoidName = this.CoordinateSystemElement.GetSetting("VerticalAdjustment/GeoidName");
                    if (!string.IsNullOrEmpty(geoidName))
                    {
                        header.AppendLine();
                        header.Append("Geoid: " + geoidName);
                    }
                }

                return header.ToString();
            }
        }

        /// <summary>
        /// Compares the raw Type text with "ScaleOnly", case-sensitively; a missing element or
        /// setting gives false.
        /// </summary>
        public bool HasScaleOnlyCoordinateSystem
        {
            get
            {
                var projectionType = this.CoordinateSystemElement?.GetSetting("Projection/Type");
                return !string.IsNullOrEmpty(projectionType) && projectionType == "ScaleOnly";
            }
        }

        /// <summary>
        /// Same raw-string test as HasScaleOnlyCoordinateSystem, but for "SnakeGrid";
        /// UsesProjectHeight and ProjectHeightNeeded combine the two.
        /// </summary>
        public bool IsSnakeGridSystem
        {
            get
            {
                var projectionType = this.CoordinateSystemElement?.GetSetting("Projection/Type");
                return !string.IsNullOrEmpty(projectionType) && projectionType == "SnakeGrid";
            }
        }

        /// <summary>
        /// Scale is stored as invariant-culture text; a missing or empty value reads as 1.0.
        /// </summary>
        public double ScaleFactor
        {
            get
            {
                var scaleString = this.CoordinateSystemElement?.GetSetting("Projection/Scale");

                if (!string.IsNullOrEmpty(scaleString))
                {
                    return InvariantCulture.ParseDouble(scaleString);
                }

                return 1.0;
            }

            set
            {
                // Values outside 0.75 to 1.25 are handed to the validation helper; the write below
                // runs only once that call returns.
                Validate(value, 0.75, 1.25);

                // Written with the invariant culture, so 1.0002 is stored as "1.0002" whatever the
                // UI culture is; CoordinateSystemElement must be non-null here.
                this.CoordinateSystemElement.SetSetting("Projection/Scale", value.ToString(CultureInfo.InvariantCulture));
                this.RaisePropertyChanged(nameof(CoordinateSystemHeader));
            }
        }

        public IQuantityFormatter HeightFormatter => this.formatters.HeightFormatter;

        public UnitSymbols HeightSymbols => this.formatters.HeightSymbols;

        /// <summary>
        /// Height is stored in metres as invariant text; missing or unparsable text yields
        /// JobBaseViewModel.NullLength.
        /// </summary>
        public Length ProjectHeight
        {
            get
            {
                var height = this.CoordinateSystemElement?.GetSetting("LocalSite/ProjectLocationHeight");
                double dHeight;

                if (!string.IsNullOrEmpty(height) && InvariantCulture.TryParseDouble(height, out dHeight))
                {
                    return Length.From(dHeight, LengthUnit.Meter);
                }
                return JobBaseViewModel.NullLength;
            }
            set
            {
                // Checked against the Constants project-height range, with the height formatter
                // and symbols passed along for the helper's use.
                this.Validate(value, Constants.MinProjHeight, Constants.MaxProjHeight, this.HeightFormatter);

                // A NaN length passes null to SetSetting; any other value is converted to metres
                // first, e.g. 5 ft is stored as "1.524".
                this.CoordinateSystemElement.SetSetting("LocalSite/ProjectLocationHeight", Length.IsNaN(value) ? null : value.To(LengthUnit.Meter).ToString(CultureInfo.InvariantCulture));
                // LocalSiteGroupItems is notified too because it shows the same
                // ProjectLocationHeight setting as its Height row.
                this.RaisePropertyChanged(
                    nameof(ProjectHeight), 
                    nameof(ProjectHeightNeeded), 
                    nameof(LocalSiteGroupItems));
            }
        }

        /// <summary>
        /// Scale-only and snake-grid systems do not use a project height; every other system does.
        /// </summary>
        public bool UsesProjectHeight
        {
            get
            {
                return !this.HasScaleOnlyCoordinateSystem && !this.IsSnakeGridSystem;
            }
        }

        /// <summary>
        /// True only when the system uses a project height and the stored one is missing or
        /// unparsable, i.e. ProjectHeight is NaN.
        /// </summary>
        public bool ProjectHeightNeeded
        {
            get
            {
                return !this.HasScaleOnlyCoordinateSystem && !this.IsSnakeGridSystem && Length.IsNaN(this.ProjectHeight);
            }
        }

        /// <summary>
        /// Summary group; an empty list when there is no CoordinateSystem element.
        /// </summary>
        public IEnumerable<LabelValueItem> CoordinateSystemGroupItems
        {
            get
            {
                IList<LabelValueItem> items = new List<LabelValueItem>();

                if (this.CoordinateSystemElement != null)
                {
                    projectionType projType = this.CoordinateSystemElement.GetSetting<projectionType>("Projection/Type");
                    datumType datumType = this.CoordinateSystemElement.GetSetting<datumType>("Datum/Type");

                    // When there is neither a projection nor a datum, a single "System" row is
                    // returned and the name rows are skipped.
                    if (projType == projectionType.NoProjection && datumType == datumType.NoDatum)
                    {
                        AddItemToDisplayGroup("System", "No projection / no datum", ref items);

                        return items;
                    }

                    var projectionTypeString = this.CoordinateSystemElement?.GetSetting("ZoneName");
                    var datumTypeString = this.CoordinateSystemElement.GetSetting("DatumName");

                    AddItemToDisplayGroup("System", this.CoordinateSystemElement.GetSetting("SystemName"), ref items);
                    // A missing ZoneName shows "Local site" and a missing DatumName shows the
                    // label of the datum type, matching the header.
                    AddItemToDisplayGroup("Projection", projectionTypeString ?? "Local site", ref items);
                    AddItemToDisplayGroup("Datum", datumTypeString ?? this.ToLabel(datumType), ref items);
                }

                return items;
            }
        }

        /// <summary>
        /// The rows shown depend on Projection/Type. The ConversionType argument tells
        /// AddItemToDisplayGroup what kind of quantity each value is.
        /// </summary>
        public IEnumerable<LabelValueItem> ProjectionGroupItems
        {
            get
            {
                IList<LabelValueItem> items = new List<LabelValueItem>();

                if (this.CoordinateSystemElement != null)
                {
                    projectionType projType = this.CoordinateSystemElement.GetSetting<projectionType>("Projection/Type");

                    // Ellipsoid rows come first for every projection type, before the
                    // type-specific rows.
                    AddItemToDisplayGroup("Type", this.ToLabel(projType), ref items);
                    AddItemToDisplayGroup("Semi-major axis", this.CoordinateSystemElement.GetSetting("Ellipsoid/EarthRadius"), ref items, ConversionType.eDistance);
                    // Flattening is stored as f but shown as 1/f, e.g. a stored 0.004 is shown as
                    // "250.0000000000".
                    AddItemToDisplayGroup("Flattening", this.InverseFlattening(this.CoordinateSystemElement.GetSetting("Ellipsoid/Flattening")), ref items);

                    // Projection types without a case here, such as ScaleOnly or
                    // PolarStereographic, get only the common rows above and below this switch.
                    switch (projType)
                    {
                        case projectionType.Plane:
                        {
                            AddItemToDisplayGroup("Scale factor", this.CoordinateSystemElement.GetSetting("Projection/Scale"), ref items);
                            AddItemToDisplayGroup("Origin lat", this.CoordinateSystemElement.GetSetting("Projection/CentralLatitude"), ref items, ConversionType.eLatitude);
                            AddItemToDisplayGroup("Origin long", this.CoordinateSystemElement.GetSetting("Projection/CentralLongitude"), ref items, ConversionType.eLongitude);
                            AddItemToDisplayGroup("Origin height", this.CoordinateSystemElement.GetSetting("Projection/OriginHeight"), ref items, ConversionType.eHeight);
                            AddItemToDisplayGroup("False northing", this.CoordinateSystemElement.GetSetting("Projection/FalseNorthing"), ref items, ConversionType.eCoordinate);
                            AddItemToDisplayGroup("False easting", this.CoordinateSystemElement.GetSetting("Projection/FalseEasting"), ref items, ConversionType.eCoordinate);
                            AddItemToDisplayGroup("False elevation", this.CoordinateSystemElement.GetSetting("Projection/FalseElevation"), ref items, ConversionType.eCoordinate);
                            AddItemToDisplayGroup("Orientation", this.CoordinateSystemElement.GetSetting("Projection/Rotation"), ref items, ConversionType.eRotation);
                        }
                        break;

                        case projectionType.Mercator:
                        case projectionType.TransverseMercator:
                        case projectionType.UniversalTransverseMercator:
                        case projectionType.Lambert1Parallel:
                        case projectionType.ObliqueConformalCylindrical:
                        case projectionType.ObliqueStereographic:
                        case projectionType.CassiniSoldner:
                        case projectionType.StereographicDouble:
                        {
                            AddItemToDisplayGroup("Scale factor", this.CoordinateSystemElement.GetSetting("Projection/Scale"), ref items);
                            AddItemToDisplayGroup("Origin lat", this.CoordinateSystemElement.GetSetting("Projection/CentralLatitude"), ref items, ConversionType.eLatitude);
                            AddItemToDisplayGroup("Origin long", this.CoordinateSystemElement.GetSetting("Projection/CentralLongitude"), ref items, ConversionType.eLongitude);
                            AddItemToDisplayGroup("False northing", this.CoordinateSystemElement.GetSetting("Projection/FalseNorthing"), ref items, ConversionType.eCoordinate);
                            AddItemToDisplayGroup("False easting", this.CoordinateSystemElement.GetSetting("Projection/FalseEasting"), ref items, ConversionType.eCoordinate);
                        }
                        break;

                        case projectionType.ObliqueMercatorAngle:
                        case projectionType.RSO:
                        {
                            var azimuthTypes = CoordinateSystemLabels.AzimuthTypes;
                            var azimuthType = this.CoordinateSystemElement.GetSetting<azimuthOriginAtType>("Projection/AzimuthAt");
                            var originType = this.CoordinateSystemElement.GetSetting<azimuthOriginAtType>("Projection/OriginAt");
                            // An AzimuthAt of Equator is labelled "Grid azimuth" and any other
                            // value "Geodetic azimuth"; OriginAt is labelled "Equator" or "Center
                            // of projection" the same way.
                            var azimuthTypeString = azimuthType == azimuthOriginAtType.Equator ? "Grid azimuth" : "Geodetic azimuth";
                            var originTypeString = originType == azimuthOriginAtType.Equator ? "Equator" : "Center of projection";
                            
                            AddItemToDisplayGroup("Scale factor", this.CoordinateSystemElement.GetSetting("Projection/Scale"), ref items);
                            AddItemToDisplayGroup("Origin lat", this.CoordinateSystemElement.GetSetting("Projection/CentralLatitude"), ref items, ConversionType.eLatitude);
                            AddItemToDisplayGroup("Origin long", this.CoordinateSystemElement.GetSetting("Projection/CentralLongitude"), ref items, ConversionType.eLongitude);
                            AddItemToDisplayGroup("False northing", this.CoordinateSystemElement.GetSetting("Projection/FalseNorthing"), ref items, ConversionType.eCoordinate);
                            AddItemToDisplayGroup("False easting", this.CoordinateSystemElement.GetSetting("Projection/FalseEasting"), ref items, ConversionType.eCoordinate);
                            AddItemToDisplayGroup("Azimuth type", azimuthTypeString, ref items);
                            AddItemToDisplayGroup("Azimuth", this.CoordinateSystemElement.GetSetting("Projection/Azimuth"),ref items, ConversionType.eAzimuth);
                            AddItemToDisplayGroup("Origin type", originTypeString, ref items);
                            AddItemToDisplayGroup("Can rectify", this.CoordinateSystemElement.GetSetting("Projection/Rectify"), ref items);
                        }
                        break;

                        case projectionType.Krovak:
                        {
                            AddItemToDisplayGroup("Scale factor", this.CoordinateSystemElement.GetSetting("Projection/Scale"), ref items);
                            AddItemToDisplayGroup("Origin lat", this.CoordinateSystemElement.GetSetting("Projection/CentralLatitude"), ref items, ConversionType.eLatitude);
                            AddItemToDisplayGroup("Origin long", this.CoordinateSystemElement.GetSetting("Projection/CentralLongitude"), ref items, ConversionType.eLongitude);
                            AddItemToDisplayGroup("False northing", this.CoordinateSystemElement.GetSetting("Projection/FalseNorthing"), ref items, ConversionType.eCoordinate);
                            AddItemToDisplayGroup("False easting", this.CoordinateSystemElement.GetSetting("Projection/FalseEasting"), ref items, ConversionType.eCoordinate);
                            AddItemToDisplayGroup("Ferro constant", this.CoordinateSystemElement.GetSetting("Projection/FerroConstant"), ref items);
                        }
                        break;

                        case projectionType.Lambert2Parallel:
                        case projectionType.AlbersEqualAreaConic:
                        {
                            AddItemToDisplayGroup("Origin lat", this.CoordinateSystemElement.GetSetting("Projection/CentralLatitude"), ref items, ConversionType.eLatitude);
                            AddItemToDisplayGroup("Origin long", this.CoordinateSystemElement.GetSetting("Projection/CentralLongitude"), ref items, ConversionType.eLongitude);
                            AddItemToDisplayGroup("False northing", this.CoordinateSystemElement.GetSetting("Projection/FalseNorthing"), ref items, ConversionType.eCoordinate);
                            AddItemToDisplayGroup("False easting", this.CoordinateSystemElement.GetSetting("Projection/FalseEasting"), ref items, ConversionType.eCoordinate);
                            AddItemToDisplayGroup("Parallel 1", this.CoordinateSystemElement.GetSetting("Projection/Parallel1"), ref items, ConversionType.eLatitude);
                            AddItemToDisplayGroup("Parallel 2", this.CoordinateSystemElement.GetSetting("Projection/Parallel2"), ref items, ConversionType.eLatitude);
                        }
                        break;

                        case projectionType.UnitedKingdomNationalGrid:
                        {
                            AddItemToDisplayGroup("Scale factor", this.CoordinateSystemElement.GetSetting("Projection/Scale"), ref items);
                            AddItemToDisplayGroup("Origin lat", this.CoordinateSystemElement.GetSetting("Projection/CentralLatitude"), ref items, ConversionType.eLatitude);
                            AddItemToDisplayGroup("Origin long", this.CoordinateSystemElement.GetSetting("Projection/CentralLongitude"), ref items, ConversionType.eLongitude);
                            AddItemToDisplayGroup("False northing", this.CoordinateSystemElement.GetSetting("Projection/FalseNorthing"), ref items, ConversionType.eCoordinate);
                            AddItemToDisplayGroup("False easting", this.CoordinateSystemElement.GetSetting("Projection/FalseEasting"), ref items, ConversionType.eCoordinate);
                            AddItemToDisplayGroup("North grid file", this.CoordinateSystemElement.GetSetting("Projection/NorthGridFile"), ref items);
                            AddItemToDisplayGroup("East grid file", this.CoordinateSystemElement.GetSetting("Projection/EastGridFile"), ref items);
                        }
                        break;

                        case projectionType.ProjectionGrid:
                        {
                            AddItemToDisplayGroup("Grid file", this.CoordinateSystemElement.GetSetting("Projection/ProjectionGridFile"), ref items);
                        }
                        break;

                        case projectionType.SnakeGrid:
                        {
                            AddItemToDisplayGroup("Snake grid file", this.CoordinateSystemElement.GetSetting("Projection/SnakeGridParameterFile"), ref items);
                        }
                        break;

                        case projectionType.Denmark:
                        {
                            var denmarkArea = this.CoordinateSystemElement.GetSetting<denmarkAreaType>("Projection/Area");

                            // The area row is left out when the stored area is NoProjection; the
                            // origin rows are still shown.
                            if (denmarkArea != denmarkAreaType.NoProjection)
                            {
                                AddItemToDisplayGroup("Denmark area type", this.ToLabel(denmarkArea), ref items);
                            }

                            AddItemToDisplayGroup("Scale factor", this.CoordinateSystemElement.GetSetting("Projection/Scale"), ref items);
                            AddItemToDisplayGroup("Origin lat", this.CoordinateSystemElement.GetSetting("Projection/CentralLatitude"), ref items, ConversionType.eLatitude);
                            AddItemToDisplayGroup("Origin long", this.CoordinateSystemElement.GetSetting("Projection/CentralLongitude"), ref items, ConversionType.eLongitude);
                            AddItemToDisplayGroup("False northing", this.CoordinateSystemElement.GetSetting("Projection/FalseNorthing"), ref items, ConversionType.eCoordinate);
                            AddItemToDisplayGroup("False easting", this.CoordinateSystemElement.GetSetting("Projection/FalseEasting"), ref items, ConversionType.eCoordinate);
                        }
                        break;
                    }

                    // These three rows follow the type-specific rows for every projection type.
                    AddItemToDisplayGroup("South azimuth (grid)", this.CoordinateSystemElement.GetSetting("Projection/SouthAzimuth"), ref items);
                    AddItemToDisplayGroup("Grid coords", this.ToLabel(this.CoordinateSystemElement.GetSetting<gridOrientType>("Projection/GridOrientation")), ref items);
                    AddItemToDisplayGroup("Shift grid file", this.CoordinateSystemElement.GetSetting("Projection/ShiftGridFileName"), ref items);
                }

                return items;
            }
        }

        /// <summary>
        /// Rows come from the LocalSite settings; the Type row is added last but given the extra
        /// argument 0.
        /// </summary>
        public IEnumerable<LabelValueItem> LocalSiteGroupItems
        {
            get
            {
                IList<LabelValueItem> items = new List<LabelValueItem>();

                if (this.CoordinateSystemElement != null)
                {
                    // A new NumberFormatInfo uses invariant-style separators, so parsing and
                    // formatting do not depend on the user's culture; NumberDecimalDigits = 10
                    // makes "N" print ten decimals.
                    NumberFormatInfo nfi = new NumberFormatInfo();
                    nfi.NumberDecimalDigits = 10;

                    var groundScaleFactorS = this.CoordinateSystemElement.GetSetting("LocalSite/GroundScaleFactor");
                    // An empty setting becomes null, which makes the row value null; "0.9996" is
                    // shown as "0.9996000000".
                    var groundScaleFactor = string.IsNullOrEmpty(groundScaleFactorS) ? (double?)null : Convert.ToDouble(groundScaleFactorS, nfi);

                    AddItemToDisplayGroup("Ground scale factor", groundScaleFactor?.ToString("N", nfi), ref items);
                    AddItemToDisplayGroup("False easting offset", this.CoordinateSystemElement.GetSetting("LocalSite/EastingOffset"), ref items, ConversionType.eCoordinate);
                    AddItemToDisplayGroup("False northing offset", this.CoordinateSystemElement.GetSetting("LocalSite/NorthingOffset"), ref items, ConversionType.eCoordinate);
                    AddItemToDisplayGroup("Latitude", this.CoordinateSystemElement.GetSetting("LocalSite/ProjectLocationLatitude"), ref items, ConversionType.eLatitude);
                    AddItemToDisplayGroup("Longitude", this.CoordinateSystemElement.GetSetting("LocalSite/ProjectLocationLongitude"), ref items, ConversionType.eLongitude);
                    AddItemToDisplayGroup("Height", this.CoordinateSystemElement.GetSetting("LocalSite/ProjectLocationHeight"), ref items, ConversionType.eHeight);
                    AddItemToDisplayGroup("Northing delta", this.CoordinateSystemElement.GetSetting("LocalSite/ProjectionOriginNorthingDelta"), ref items, ConversionType.eCoordinate);
                    AddItemToDisplayGroup("Easting delta", this.CoordinateSystemElement.GetSetting("LocalSite/ProjectionOriginEastingDelta"), ref items, ConversionType.eCoordinate);

                    // items.Count > 0 means at least one read above produced a row; only then is
                    // the local-site Type row added.
                    if (items.Count > 0)
                    {
                        AddItemToDisplayGroup("Type", this.ToLabel(this.CoordinateSystemElement.GetSetting<localSiteType>("LocalSite/Type")), ref items, ConversionType.eNone, 0);
                    }
                }

                return items;
            }
        }

        /// <summary>
        /// The public setter raises a change notice through SetValue; the background rebuild
        /// assigns the field directly and raises the notice itself.
        /// </summary>
        public IEnumerable<LabelValueItem> DatumGroupItems
        {
            get => this.datumGroupItems;
            set => this.SetValue(ref this.datumGroupItems, value, nameof(DatumGroupItems));
        }

        /// <summary>
        /// The whole group is empty when HorizontalAdjustment/Type is NoAdjustment; otherwise the
        /// type and all six values are listed.
        /// </summary>
        public IEnumerable<LabelValueItem> HorizontalAdjustmentGroupItems
        {
            get
            {
                IList<LabelValueItem> items = new List<LabelValueItem>();

                if (this.CoordinateSystemElement != null)
                {
                    horizAdjType horizAdjType = this.CoordinateSystemElement.GetSetting<horizAdjType>("HorizontalAdjustment/Type");

                    if (horizAdjType != horizAdjType.NoAdjustment)
                    {
                        AddItemToDisplayGroup("Type", this.ToLabel(horizAdjType), ref items);
                        AddItemToDisplayGroup("Origin north", this.CoordinateSystemElement.GetSetting("HorizontalAdjustment/OriginNorth"), ref items, ConversionType.eCoordinate);
                        AddItemToDisplayGroup("Origin east", this.CoordinateSystemElement.GetSetting("HorizontalAdjustment/OriginEast"), ref items, ConversionType.eCoordinate);
                        AddItemToDisplayGroup("Translation north", this.CoordinateSystemElement.GetSetting("HorizontalAdjustment/TranslationNorth"), ref items, ConversionType.eDistance);
                        AddItemToDisplayGroup("Translation east", this.CoordinateSystemElement.GetSetting("HorizontalAdjustment/TranslationEast"), ref items, ConversionType.eDistance);
                        AddItemToDisplayGroup("Rotation", this.CoordinateSystemElement.GetSetting("HorizontalAdjustment/Rotation"), ref items, ConversionType.eRotation);
                        AddItemToDisplayGroup("Scale factor", this.CoordinateSystemElement.GetSetting("HorizontalAdjustment/ScaleFactor"), ref items);
                    }
                }

                return items;
            }
        }

        /// <summary>
        /// Unlike the horizontal group, the Type row is always shown; the geoid and plane values
        /// follow only when an adjustment is set.
        /// </summary>
        public IEnumerable<LabelValueItem> VerticalAdjustmentGroupItems
        {
            get
            {
                IList<LabelValueItem> items = new List<LabelValueItem>();

                if (this.CoordinateSystemElement != null)
                {
                    vertAdjType vertAdjType = this.CoordinateSystemElement.GetSetting<vertAdjType>("VerticalAdjustment/Type");
                    AddItemToDisplayGroup("Type", this.ToLabel(vertAdjType), ref items);

                    if (vertAdjType != vertAdjType.NoAdjustment)
                    {
                        AddItemToDisplayGroup("Geoid model", this.CoordinateSystemElement.GetSetting("VerticalAdjustment/GeoidName"), ref items);
                        AddItemToDisplayGroup("Origin north", this.CoordinateSystemElement.GetSetting("VerticalAdjustment/OriginNorth"), ref items, ConversionType.eCoordinate);
                        AddItemToDisplayGroup("Origin east", this.CoordinateSystemElement.GetSetting("VerticalAdjustment/OriginEast"), ref items, ConversionType.eCoordinate);
                        AddItemToDisplayGroup("Slope north", this.CoordinateSystemElement.GetSetting("VerticalAdjustment/SlopeNorthPerUnit"), ref items);
                        AddItemToDisplayGroup("Slope east", this.CoordinateSystemElement.GetSetting("VerticalAdjustment/SlopeEastPerUnit"), ref items);
                        AddItemToDisplayGroup("Constant adjustment", this.CoordinateSystemElement.GetSetting("VerticalAdjustment/ConstantAdjustment"), ref items, ConversionType.eDistance);
                    }
                }

                return items;
            }
        }

        /// <summary>
        /// Plain reads of the RTXRTKOffset settings; the translations and sigmas are formatted as
        /// distances and the epoch as raw text.
        /// </summary>
        public IEnumerable<LabelValueItem> RTXRTKOffsetGroupItems
        {
            get
            {
                IList<LabelValueItem> items = new List<LabelValueItem>();

                if (this.CoordinateSystemElement != null)
                {
                    AddItemToDisplayGroup("Translation X", this.CoordinateSystemElement.GetSetting("RTXRTKOffset/TranslationX"), ref items, ConversionType.eDistance);
                    AddItemToDisplayGroup("Translation Y", this.CoordinateSystemElement.GetSetting("RTXRTKOffset/TranslationY"), ref items, ConversionType.eDistance);
                    AddItemToDisplayGroup("Translation Z", this.CoordinateSystemElement.GetSetting("RTXRTKOffset/TranslationZ"), ref items, ConversionType.eDistance);
                    AddItemToDisplayGroup("Sigma in east axis", this.CoordinateSystemElement.GetSetting("RTXRTKOffset/SigmaE"), ref items, ConversionType.eDistance);
                    AddItemToDisplayGroup("Sigma in north axis", this.CoordinateSystemElement.GetSetting("RTXRTKOffset/SigmaN"), ref items, ConversionType.eDistance);
                    AddItemToDisplayGroup("Sigma in up axis", this.CoordinateSystemElement.GetSetting("RTXRTKOffset/SigmaU"), ref items, ConversionType.eDistance);
                    AddItemToDisplayGroup("ITRF epoch", this.CoordinateSystemElement.GetSetting("RTXRTKOffset/ITRFEpoch"), ref items);
                }

                return items;
            }
        }

        /// <summary>
        /// UpdateCoordinateSystemElement removes CombinedScaleFactor and does not rebuild it, so
        /// after the dialog is used this group has no values.
        /// </summary>
        public IEnumerable<LabelValueItem> CombinedScaleFactorGroupItems
        {
            get
            {
                IList<LabelValueItem> items = new List<LabelValueItem>();

                if (this.CoordinateSystemElement != null)
                {
                    AddItemToDisplayGroup("Location lat", this.CoordinateSystemElement.GetSetting("CombinedScaleFactor/Location/Latitude"), ref items, ConversionType.eLatitude);
                    AddItemToDisplayGroup("Location long", this.CoordinateSystemElement.GetSetting("CombinedScaleFactor/Location/Longitude"), ref items, ConversionType.eLongitude);
                    AddItemToDisplayGroup("Location height", this.CoordinateSystemElement.GetSetting("CombinedScaleFactor/Location/Height"), ref items, ConversionType.eHeight);
                    AddItemToDisplayGroup("Scale factor", this.CoordinateSystemElement.GetSetting("CombinedScaleFactor/Scale"), ref items);
                }

                return items;
            }
        }

        /// <summary>
        /// Replaces the whole coordinate system with the template's scale-only one at scale 1.0,
        /// dropping the current datum, local-site and adjustment children.
        /// </summary>
        [CommandHandler]
        public void ResetToScaleOnly(object parameter)
        {
            XElement scaleOnlyCS = this.GetScaleOnlyCoordinateSystem();

            // ReplaceAll first removes every existing child. The template elements already belong
            // to a freshly loaded document, so LINQ to XML adds copies of them.
            this.CoordinateSystemElement.ReplaceAll(scaleOnlyCS.Elements());

            this.RaiseAllChanged();
        }

        /// <summary>
        /// Opens the coordinate system dialog on a template document that carries the current
        /// environment, then writes any returned definition back into CoordinateSystemElement.
        /// </summary>
        [CommandHandler(MeasurePerformance = false)]
        public void DefineCoordinateSystem(object parameter)
        {
            // Captured before the dialog runs, because UpdateCoordinateSystemElement later
            // replaces the Projection element this test reads.
            var isScaleOnlyCS = this.HasScaleOnlyCoordinateSystem;

            XDocument coordinateSystemDocument = null;
            // The embedded template supplies the JOBFile document structure the dialog is given.
            using (var stream = typeof(CreateJobViewModel).Assembly.GetManifestResourceStream("Seltevel.Jobs.DefaultTemplate.jxl"))
            {
                coordinateSystemDocument = XDocument.Load(stream);
            }

            // If EnvironmentElement already has a parent, LINQ to XML inserts a copy, so the
            // dialog works on a separate tree and the live element stays where it is.
            coordinateSystemDocument.XPathSelectElement("JOBFile/Environment").ReplaceWith(this.EnvironmentElement);

            // The "as" cast yields null for any other return value, and then nothing is changed.
            var coordinateSystemDefinition = this.Host.UI.ShowDialog("Seltevel.CoordinateSystemView", coordinateSystemDocument) as CoordinateSystemDefinition;

            if (coordinateSystemDefinition != null)
            {
                if (isScaleOnlyCS)
                {
                    // The flag is set on the old Projection element; UpdateCoordinateSystemElement
                    // reads ApplySeaLevelCorrection from it before removing it and copies the
                    // value onto the new one.
                    this.CoordinateSystemElement.XPathSelectElement("Projection").SetElementValue("ApplySeaLevelCorrection", true);
                }

                this.UpdateCoordinateSystemElement(coordinateSystemDefinition);

                this.RaiseAllChanged();
            }
        }

        /// <summary>
        /// Turns a stored flattening into its inverse for display: "0.004" gives "250.0000000000",
        /// zero gives "0.0000000000", and text that does not parse is returned unchanged.
        /// </summary>
        private string InverseFlattening(string xsdValue)
        {
            double dFlattening;
            if (InvariantCulture.TryParseDouble(xsdValue, out dFlattening))
            {
                var res = (Double.IsEqual(dFlattening, 0) ? 0 : (1 / dFlattening)).ToString("F10", CultureInfo.InvariantCulture);

                return res;
            }
            return xsdValue;
        }

        /// <summary>
        /// Rebuilds the coordinate-system children from a dialog definition in a fixed order:
        /// names, Ellipsoid, Projection, LocalSite, Datum, HorizontalAdjustment, VerticalAdjustment
        /// with geoid, then CombinedScaleFactor is removed. Each rebuilt element is removed and
        /// appended again, so it moves to the end of the child list.
        /// </summary>
        private void UpdateCoordinateSystemElement(CoordinateSystemDefinition definition)
        {
            // SetElementValue with a null value removes the child, so a definition without zone or
            // datum info drops ZoneName or DatumName instead of writing them empty.
            CoordinateSystemElement.SetElementValue("SystemName", definition.CoordinateSystem.SystemName);
            CoordinateSystemElement.SetElementValue("ZoneName", definition.CoordinateSystem.ZoneInfo?.ZoneName);
            CoordinateSystemElement.SetElementValue("DatumName", definition.CoordinateSystem.DatumInfo?.DatumName);

            // The Ellipsoid element is always rebuilt from scratch; none of its old children are
            // kept.
            if (this.CoordinateSystemElement.Element("Ellipsoid") != null)
            {
                this.CoordinateSystemElement.Element("Ellipsoid").Remove();
            }

            var invEllispeFlat = GetValidOrNullDouble(definition?.CoordinateSystem?.DatumInfo?.EllipseInverseFlat);
            // Converts the definition's inverse flattening to flattening: 250 gives 0.004, 0 gives
            // 0, and an absent or missing-value input gives null, which writes an empty Flattening
            // element.
            var inverseFlattening = invEllispeFlat != null ? Double.IsEqual((float)(invEllispeFlat ?? 0.0), 0) ? 0 : 1 / invEllispeFlat : null;
            var earthRadius = GetValidOrNullDouble(definition?.CoordinateSystem?.DatumInfo?.EllipseA);

            var ellipsoidElement = new XElement("Ellipsoid", new XElement("EarthRadius", earthRadius), new XElement("Flattening", inverseFlattening));
            this.CoordinateSystemElement.Add(ellipsoidElement);


            // Must run before the old Projection is removed: with no zone info the fallback checks
            // HasScaleOnlyCoordinateSystem, which reads the current Projection/Type.
            var projectionType = this.ZoneTypeToProjectionType(definition.CoordinateSystem.ZoneInfo);

            var projectionElement = new XElement("Projection", new XElement("Type", projectionType));
            // Without zone info SouthAzimuth is written as false.
            projectionElement.Add(new XElement("SouthAzimuth", definition.CoordinateSystem.ZoneInfo?.IsSouthAzimuth ?? false));

            gridOrientType projectionGridTypeEnum = this.GetGridOrientation(definition);
            projectionElement.Add(new XElement("GridOrientation", projectionGridTypeEnum));

            // Four children of the old Projection are carried into the new one; their values are
            // read before the old element is removed.
            if (this.CoordinateSystemElement.Element("Projection") != null)
            {
                var applySeaLevelCorrectionElement = this.CoordinateSystemElement.XPathSelectElement("Projection/ApplySeaLevelCorrection");
                var magneticDeclinationElement = this.CoordinateSystemElement.XPathSelectElement("Projection/MagneticDeclination");
                // A declination of exactly "0" is treated as absent, so SetElementValue with null
                // leaves MagneticDeclination out of the new element.
                if ("0" == magneticDeclinationElement?.Value)
                {
                    magneticDeclinationElement = null;
                }
                var distancesElement = this.CoordinateSystemElement.XPathSelectElement("Projection/Distances");
                var scapiCustomProjectionDataElement = this.CoordinateSystemElement.XPathSelectElement("Projection/ScapiCustomProjectionData");

                this.CoordinateSystemElement.Element("Projection").Remove();

                projectionElement.SetElementValue("ApplySeaLevelCorrection", applySeaLevelCorrectionElement?.Value);
                projectionElement.SetElementValue("MagneticDeclination", magneticDeclinationElement?.Value);
                projectionElement.SetElementValue("Distances", distancesElement?.Value);
                projectionElement.SetElementValue("ScapiCustomProjectionData", scapiCustomProjectionDataElement?.Value);
            }

            // Adds the type-specific parameters and the shift grid file name to the new projection
            // element.
            this.LoadProjectionType(projectionType, projectionElement, definition);

            // Valid local-site parameters mark ground coordinates, which force
            // ApplySeaLevelCorrection to true over whatever value was carried across.
            var isGroundCoordinateType = definition.CoordinateSystem.ZoneInfo?.LocalSiteParameters?.IsValid ?? false;
            if (isGroundCoordinateType)
            {
                projectionElement.SetElementValue("ApplySeaLevelCorrection", true);
            }

            this.CoordinateSystemElement.Add(projectionElement);

            
            if (this.CoordinateSystemElement.Element("LocalSite") != null)
            {
                this.CoordinateSystemElement.Element("LocalSite").Remove();
            }
            
            // The LocalSite Type starts as "Grid"; UpdateLocalSiteElement replaces it only for
            // ground coordinates.
            var localSiteElement = new XElement("LocalSite", new XElement("Type", "Grid"));
            // Latitude and longitude are converted to degrees; invalid or absent values become
            // null and are written as empty elements.
            localSiteElement.Add(new XElement("ProjectLocationLatitude", GetValidOrNullDouble(definition.CoordinateSystem.ZoneInfo?.LocalSiteParameters?.LocationLatitude.ToDegrees())));
            localSiteElement.Add(new XElement("ProjectLocationLongitude", GetValidOrNullDouble(definition.CoordinateSystem.ZoneInfo?.LocalSiteParameters?.LocationLongitude.ToDegrees())));
            localSiteElement.Add(new XElement("ProjectLocationHeight", GetValidOrNullDouble(definition.ProjectionLocationHeight)));

            this.UpdateLocalSiteElement(isGroundCoordinateType, localSiteElement, definition);
            this.CoordinateSystemElement.Add(localSiteElement);


            // HandleDatumElement removes the old Datum itself; the ellipse values are passed as
            // fallbacks for when the datum has no global ellipse.
            var datumElement = this.HandleDatumElement(definition, earthRadius, invEllispeFlat);
            this.CoordinateSystemElement.Add(datumElement);


            if (this.CoordinateSystemElement.Element("HorizontalAdjustment") != null)
            {
                this.CoordinateSystemElement.Element("HorizontalAdjustment").Remove();
            }
            
            // PlaneAdjustment is written whenever the zone has a horizontal adjustment; the
            // individual values are added by HandleHorizAdjElement.
            var horizAdjElement = new XElement("HorizontalAdjustment", new XElement("Type", (definition.CoordinateSystem.ZoneInfo?.HorizontalAdjustment == null ? "NoAdjustment" : "PlaneAdjustment")));
            this.HandleHorizAdjElement(definition, horizAdjElement);
            this.CoordinateSystemElement.Add(horizAdjElement);


            if (this.CoordinateSystemElement.Element("VerticalAdjustment") != null)
            {
                this.CoordinateSystemElement.Element("VerticalAdjustment").Remove();
            }

            // The non-null type text is only a starting value: HandleVertAdjElement overwrites it
            // with "InclinedPlane", and IncludeGeoidName may overwrite it again.
            var vertAdjElement = new XElement("VerticalAdjustment", new XElement("Type", (definition.CoordinateSystem.ZoneInfo?.VerticalAdjustment == null ? "NoAdjustment" : "see below")));
            this.HandleVertAdjElement(definition, vertAdjElement);
            this.CoordinateSystemElement.Add(vertAdjElement);
            
            // Runs after vertAdjElement is attached, so the VerticalAdjustment element that
            // IncludeGeoidName finds is this new one.
            this.IncludeGeoidName(definition, vertAdjElement);
            

            if (this.CoordinateSystemElement.Element("CombinedScaleFactor") != null)
            {
                this.CoordinateSystemElement.Element("CombinedScaleFactor").Remove();
            }
        }

        /// <summary>
        /// When a geoid file is named, sets the vertical type to GeoidModel, or to
        /// GeoidModelAndInclinedPlane if a plane adjustment also exists, and stores the geoid name.
        /// </summary>
        private void IncludeGeoidName(CoordinateSystemDefinition definition, XElement vertAdjElement)
        {
            if (!string.IsNullOrEmpty(definition.CoordinateSystem.GeoidInfo?.GeoidFileName))
            {
                string type = definition.CoordinateSystem.ZoneInfo?.VerticalAdjustment == null ? "GeoidModel" : "GeoidModelAndInclinedPlane";
                vertAdjElement.SetElementValue("Type", type);

                // Removes each case-insensitive match of the pattern, so "Model.GGF" becomes
                // "Model"; HasGeoid-style displays read this name from
                // VerticalAdjustment/GeoidName.
                string geoidNameWithoutExtension = Regex.Replace(definition.CoordinateSystem.GeoidInfo.GeoidFileName, ".ggf", string.Empty, RegexOptions.IgnoreCase);
                // In the call order used by UpdateCoordinateSystemElement this element exists, so
                // the name is appended to it; the else branch creates a VerticalAdjustment holding
                // only the name.
                if (this.CoordinateSystemElement.Element("VerticalAdjustment") != null)
                {
                    this.CoordinateSystemElement.Element("VerticalAdjustment").Add(new XElement("GeoidName", geoidNameWithoutExtension));
                }
                else
                {
                    this.CoordinateSystemElement.Add(new XElement("VerticalAdjustment", new XElement("GeoidName", geoidNameWithoutExtension)));
                }
            }
        }

        /// <summary>
        /// Writes the inclined-plane values only when the zone has a vertical adjustment. Each
        /// value is added only if GetValidOrNullDouble accepts it, but the raw value is what gets
        /// written.
        /// </summary>
        private void HandleVertAdjElement(CoordinateSystemDefinition definition, XElement vertAdjElement)
        {
            if (definition.CoordinateSystem.ZoneInfo?.VerticalAdjustment != null)
            {
                vertAdjElement.SetElementValue("Type", "InclinedPlane");

                if (GetValidOrNullDouble(definition.CoordinateSystem.ZoneInfo.VerticalAdjustment.OriginNorth) != null)
                {
                    vertAdjElement.Add(new XElement("OriginNorth", definition.CoordinateSystem.ZoneInfo.VerticalAdjustment.OriginNorth));
                }
                
                if (GetValidOrNullDouble(definition.CoordinateSystem.ZoneInfo.VerticalAdjustment.OriginEast) != null)
                {
                    vertAdjElement.Add(new XElement("OriginEast", definition.CoordinateSystem.ZoneInfo.VerticalAdjustment.OriginEast));
                }
                
                if (GetValidOrNullDouble(definition.CoordinateSystem.ZoneInfo.VerticalAdjustment.SlopeNorth) != null)
                {
                    vertAdjElement.Add(new XElement("SlopeNorthPerUnit", definition.CoordinateSystem.ZoneInfo.VerticalAdjustment.SlopeNorth));
                }
                
                if (GetValidOrNullDouble(definition.CoordinateSystem.ZoneInfo.VerticalAdjustment.SlopeEast) != null)
                {
                    vertAdjElement.Add(new XElement("SlopeEastPerUnit", definition.CoordinateSystem.ZoneInfo.VerticalAdjustment.SlopeEast));
                }
                
                if (GetValidOrNullDouble(definition.CoordinateSystem.ZoneInfo.VerticalAdjustment.ConstantAdjustment) != null)
                {
                    vertAdjElement.Add(new XElement("ConstantAdjustment", definition.CoordinateSystem.ZoneInfo.VerticalAdjustment.ConstantAdjustment));
                }
            }
        }

        /// <summary>
        /// Same pattern as the vertical adjustment: each value is written only when valid. Rotation
        /// is converted to degrees and the other values are written as given.
        /// </summary>
        private void HandleHorizAdjElement(CoordinateSystemDefinition definition, XElement horizAdjElement)
        {
            if (definition.CoordinateSystem.ZoneInfo?.HorizontalAdjustment != null)
            {
                
                if (GetValidOrNullDouble(definition.CoordinateSystem.ZoneInfo.HorizontalAdjustment.OriginNorth) != null)
                {
                    horizAdjElement.Add(new XElement("OriginNorth", definition.CoordinateSystem.ZoneInfo.HorizontalAdjustment.OriginNorth));
                }
                
                if (GetValidOrNullDouble(definition.CoordinateSystem.ZoneInfo.HorizontalAdjustment.OriginEast) != null)
                {
                    horizAdjElement.Add(new XElement("OriginEast", definition.CoordinateSystem.ZoneInfo.HorizontalAdjustment.OriginEast));
                }
                
                if (GetValidOrNullDouble(definition.CoordinateSystem.ZoneInfo.HorizontalAdjustment.TranslationNorth) != null)
                {
                    horizAdjElement.Add(new XElement("TranslationNorth", definition.CoordinateSystem.ZoneInfo.HorizontalAdjustment.TranslationNorth));
                }
                
                if (GetValidOrNullDouble(definition.CoordinateSystem.ZoneInfo.HorizontalAdjustment.TranslationEast) != null)
                {
                    horizAdjElement.Add(new XElement("TranslationEast", definition.CoordinateSystem.ZoneInfo.HorizontalAdjustment.TranslationEast));
                }
                
                if (GetValidOrNullDouble(definition.CoordinateSystem.ZoneInfo.HorizontalAdjustment.Rotation) != null)
                {
                    horizAdjElement.Add(new XElement("Rotation", definition.CoordinateSystem.ZoneInfo.HorizontalAdjustment.Rotation.ToDegrees()));
                }
                
                if (GetValidOrNullDouble(definition.CoordinateSystem.ZoneInfo.HorizontalAdjustment.Scale) != null)
                {
                    horizAdjElement.Add(new XElement("ScaleFactor", definition.CoordinateSystem.ZoneInfo.HorizontalAdjustment.Scale));
                }
            }
        }

        /// <summary>
        /// Builds a new Datum element from the definition. The ellipse written here prefers the
        /// datum's global ellipse and falls back to the ellipse values passed in.
        /// </summary>
        private XElement HandleDatumElement(CoordinateSystemDefinition definition, double? earthRadius, double? invFlattening)
        {
            this.RemoveDatumElement();

            // A null datum type maps to NoDatum, which writes only the Type, plus a
            // ReferenceGlobalFrameID if one is present.
            var datumType = this.DatumTypeToType(definition.CoordinateSystem.DatumInfo?.DatumType);
            XElement datumElement = new XElement("Datum", new XElement("Type", datumType));

            var earthRadius2 = definition.CoordinateSystem.DatumInfo?.GlobalEllipseA ?? earthRadius;
            var invFlattening2 = definition.CoordinateSystem.DatumInfo?.GlobalEllipseInverseFlat ?? invFlattening;
            // Same inverse-to-flattening conversion as for the Ellipsoid: 298 gives about
            // 0.0033557, zero gives 0, null stays null.
            var globalFlattening = invFlattening2.HasValue ? Double.IsEqual((double)invFlattening2, 0) ? 0 : 1 / invFlattening2 : null;

            switch (datumType)
            {
                case datumType.SevenParameter:
                    {
                        datumElement.Add(new XElement("Direction", "WGS84ToLocal"));
                        datumElement.Add(new XElement("EarthRadius", earthRadius2));
                        datumElement.Add(new XElement("Flattening", globalFlattening));
                        this.HandleDatumSevenParameter(datumElement, definition);
                        break;
                    }

                case datumType.ThreeParameter:
                    {
                        datumElement.Add(new XElement("Direction", "WGS84ToLocal"));
                        datumElement.Add(new XElement("EarthRadius", earthRadius2));
                        datumElement.Add(new XElement("Flattening", globalFlattening));

                        // ReverseDirection changes the definition's datum info in place, so the
                        // translations written match the WGS84ToLocal direction recorded above.
                        var molodenskyParameter = definition.CoordinateSystem.DatumInfo as MolodenskyDatumInfo;
                        if (molodenskyParameter != null)
                        {
                            if (molodenskyParameter.DirectionIsLocalToWGS84)
                            {
                                molodenskyParameter.ReverseDirection();
                            }

                            datumElement.Add(new XElement("TranslationX", molodenskyParameter.TranslationX));
                            datumElement.Add(new XElement("TranslationY", molodenskyParameter.TranslationY));
                            datumElement.Add(new XElement("TranslationZ", molodenskyParameter.TranslationZ));
                        }
                        else
                        {
                            // Datum info that is not Molodensky, such as the NoShift type that
                            // also maps to ThreeParameter, is written with zero translations.
                            datumElement.Add(new XElement("TranslationX", 0));
                            datumElement.Add(new XElement("TranslationY", 0));
                            datumElement.Add(new XElement("TranslationZ", 0));
                        }

                        break;
                    }

                case datumType.GridDatum:
                    {
                        var gridParameters = definition.CoordinateSystem.DatumInfo as GridDatumInfo;
                        datumElement.Add(new XElement("LatitudeShiftGridFileName", gridParameters.LatitudeShiftGridFileName));
                        datumElement.Add(new XElement("LongitudeShiftGridFileName", gridParameters.LongitudeShiftGridFileName));
                        datumElement.Add(new XElement("HeightShiftGridFileName", gridParameters.HeightShiftGridFileName));
                        datumElement.Add(new XElement("GridName", gridParameters.DatumName));

                        break;
                    }

                case datumType.RTCMGrid:
                    {
                        var gcgParameter = definition.CoordinateSystem.DatumInfo as RtcmDatumInfo;

                        // With no RTD file name, the Datum gets no GridName and the RTCM grid row
                        // shows nothing.
                        if (!string.IsNullOrEmpty(gcgParameter.RtdFileName))
                        {
                            // Removes each case-insensitive match of ".rtd", e.g. "Region.RTD"
                            // becomes "Region".
                            var rtdgridname = Regex.Replace(gcgParameter.RtdFileName, ".rtd", string.Empty, RegexOptions.IgnoreCase);
                            datumElement.Add(new XElement("GridName", rtdgridname));
                        }
                        break;
                    }

                case datumType.NoDatum:
                    {
                        break;
                    }
            }

            // The frame ID is appended after the type-specific children for every datum type.
            this.HandleReferenceGlobalFrameID(datumElement, definition);

            return datumElement;
        }

        /// <summary>
        /// Writes the seven transformation values in WGS84ToLocal direction, reversing the
        /// definition's datum info in place when needed. Rotations are stored in degrees.
        /// </summary>
        private void HandleDatumSevenParameter(XElement datumElement, CoordinateSystemDefinition definition)
        {
            var sevenParameter = definition.CoordinateSystem.DatumInfo as SevenParameterDatumInfo;
            if (sevenParameter != null)
            {
                if (sevenParameter.DirectionIsLocalToWGS84)
                {
                    sevenParameter.ReverseDirection();
                }

                datumElement.Add(new XElement("RotationX", sevenParameter.RotationX.ToDegrees()));
                datumElement.Add(new XElement("RotationY", sevenParameter.RotationY.ToDegrees()));
                datumElement.Add(new XElement("RotationZ", sevenParameter.RotationZ.ToDegrees()));
                datumElement.Add(new XElement("TranslationX", sevenParameter.TranslationX));
                datumElement.Add(new XElement("TranslationY", sevenParameter.TranslationY));
                datumElement.Add(new XElement("TranslationZ", sevenParameter.TranslationZ));
                datumElement.Add(new XElement("Scale", sevenParameter.Scale));
            }
            else
            {
                // When the datum info is not seven-parameter, an identity transformation is
                // written: no rotation or translation and scale 1.
                datumElement.Add(new XElement("RotationX", 0));
                datumElement.Add(new XElement("RotationY", 0));
                datumElement.Add(new XElement("RotationZ", 0));
                datumElement.Add(new XElement("TranslationX", 0));
                datumElement.Add(new XElement("TranslationY", 0));
                datumElement.Add(new XElement("TranslationZ", 0));
                datumElement.Add(new XElement("Scale", 1));
            }
        }

        /// <summary>
        /// SetDatumGroupsAsync reads this ID to look up the global reference datum and epoch rows.
        /// </summary>
        private void HandleReferenceGlobalFrameID(XElement datumElement, CoordinateSystemDefinition definition)
        {
            if (definition.CoordinateSystem.DatumInfo?.ReferenceGlobalFrameID != null)
            {
                datumElement.Add(new XElement("ReferenceGlobalFrameID", definition.CoordinateSystem.DatumInfo.ReferenceGlobalFrameID));
            }
        }

        /// <summary>
        /// Called before a new Datum element is appended, so the coordinate system never holds two
        /// Datum elements.
        /// </summary>
        private void RemoveDatumElement()
        {
            if (this.CoordinateSystemElement.Element("Datum") != null)
            {
                this.CoordinateSystemElement.Element("Datum").Remove();
            }
        }

        /// <summary>
        /// For ground coordinates, sets the LocalSite type and adds the ground scale factor,
        /// offsets and projection-origin deltas; otherwise the element keeps only type "Grid" and
        /// the project location.
        /// </summary>
        private void UpdateLocalSiteElement(bool isGroundCoordinateType, XElement localSiteElement, CoordinateSystemDefinition definition)
        {
            if (isGroundCoordinateType)
            {
                // Only an explicit true counts as computed; false or null gives
                // KeyedInGroundScaleFactor.
                localSiteElement.SetElementValue("Type", definition.CoordinateSystem.ZoneInfo.LocalSiteParameters.IsGroundScaleFactorComputed == true ? localSiteType.CalculatedGroundScaleFactor.ToString() : localSiteType.KeyedInGroundScaleFactor.ToString());

                localSiteElement.Add(new XElement("GroundScaleFactor", GetValidOrNullDouble(definition.CoordinateSystem.ZoneInfo.LocalSiteParameters.GroundScalefactor)));
                localSiteElement.Add(new XElement("NorthingOffset", GetValidOrNullDouble(definition.CoordinateSystem.ZoneInfo.LocalSiteParameters.NorthingOffset)));
                localSiteElement.Add(new XElement("EastingOffset", GetValidOrNullDouble(definition.CoordinateSystem.ZoneInfo.LocalSiteParameters.EastingOffset)));
                localSiteElement.Add(new XElement("ProjectionOriginNorthingDelta", GetValidOrNullDouble(definition.ProjectionOriginNorthingDelta)));
                localSiteElement.Add(new XElement("ProjectionOriginEastingDelta", GetValidOrNullDouble(definition.ProjectionOriginEastingDelta)));
            }
        }

        /// <summary>
        /// Adds the parameters of the given projection type to the new Projection element. Invalid
        /// values become empty elements, and types without a case get only the shift grid name.
        /// </summary>
        private void LoadProjectionType(projectionType projectionType, XElement projectionElement, CoordinateSystemDefinition definition)
        {
            switch (projectionType)
            {
                case projectionType.Plane:
                    {
                        projectionElement.Add(new XElement("Scale", GetValidOrNullDouble(definition.CoordinateSystem.ZoneInfo?.OriginScale)));
                        projectionElement.Add(new XElement("CentralLatitude", GetValidOrNullDouble(definition.CoordinateSystem.ZoneInfo.OriginLatitude)));
                        projectionElement.Add(new XElement("CentralLongitude", GetValidOrNullDouble(definition.CoordinateSystem.ZoneInfo.OriginLongitude)));
                        projectionElement.Add(new XElement("OriginHeight", GetValidOrNullDouble(definition?.ProjectionOriginHeight)));
                        projectionElement.Add(new XElement("FalseNorthing", GetValidOrNullDouble(definition.CoordinateSystem.ZoneInfo.OriginNorth)));
                        projectionElement.Add(new XElement("FalseEasting", GetValidOrNullDouble(definition.CoordinateSystem.ZoneInfo.OriginEast)));
                        projectionElement.Add(new XElement("OriginElevation", GetValidOrNullDouble(definition?.ProjectionOriginElevation)));
                        // Rotation is stored in degrees; with no zone info the value is null and
                        // Rotation is written empty.
                        projectionElement.Add(new XElement("Rotation", GetValidOrNullDouble(definition.CoordinateSystem.ZoneInfo?.Rotation.ToDegrees())));
                    }
                    break;

                case projectionType.Mercator:
                case projectionType.TransverseMercator:
                case projectionType.UniversalTransverseMercator:
                case projectionType.Lambert1Parallel:
                case projectionType.ObliqueConformalCylindrical:
                case projectionType.ObliqueStereographic:
                case projectionType.CassiniSoldner:
                case projectionType.StereographicDouble:
                    {
                        projectionElement.Add(new XElement("Scale", GetValidOrNullDouble(definition.CoordinateSystem.ZoneInfo?.OriginScale)));
                        projectionElement.Add(new XElement("CentralLatitude", GetValidOrNullDouble(definition.CoordinateSystem.ZoneInfo.OriginLatitude)));
                        projectionElement.Add(new XElement("CentralLongitude", GetValidOrNullDouble(definition.CoordinateSystem.ZoneInfo.OriginLongitude)));
                        projectionElement.Add(new XElement("FalseNorthing", GetValidOrNullDouble(definition.CoordinateSystem.ZoneInfo.OriginNorth)));
                        projectionElement.Add(new XElement("FalseEasting", GetValidOrNullDouble(definition.CoordinateSystem.ZoneInfo.OriginEast)));
                    }
                    break;

                case projectionType.ObliqueMercatorAngle:
                case projectionType.RSO:
                    {
                        projectionElement.Add(new XElement("Scale", GetValidOrNullDouble(definition.CoordinateSystem.ZoneInfo?.OriginScale)));
                        projectionElement.Add(new XElement("CentralLatitude", GetValidOrNullDouble(definition.CoordinateSystem.ZoneInfo.OriginLatitude)));
                        projectionElement.Add(new XElement("CentralLongitude", GetValidOrNullDouble(definition.CoordinateSystem.ZoneInfo.OriginLongitude)));
                        projectionElement.Add(new XElement("FalseNorthing", GetValidOrNullDouble(definition.CoordinateSystem.ZoneInfo.OriginNorth)));
                        projectionElement.Add(new XElement("FalseEasting", GetValidOrNullDouble(definition.CoordinateSystem.ZoneInfo.OriginEast)));
                        // Azimuth is stored in degrees; the azimuth and origin types go through
                        // the mapping helpers.
                        projectionElement.Add(new XElement("Azimuth", GetValidOrNullDouble(definition.CoordinateSystem.ZoneInfo.Azimuth.ToDegrees())));
                        projectionElement.Add(new XElement("AzimuthAt", this.ZoneAzimuthTypeToAzimuthAt(definition.CoordinateSystem.ZoneInfo.AzimuthType)));
                        projectionElement.Add(new XElement("OriginAt", this.ZoneOriginTypeToOriginAt(definition.CoordinateSystem.ZoneInfo.OriginType)));
                        projectionElement.Add(new XElement("Rectify", definition.CoordinateSystem.ZoneInfo.CanRectify));                    
                    }
                    break;

                case projectionType.Krovak:
                    {
                        projectionElement.Add(new XElement("Scale", GetValidOrNullDouble(definition.CoordinateSystem.ZoneInfo?.OriginScale)));
                        projectionElement.Add(new XElement("CentralLatitude", GetValidOrNullDouble(definition.CoordinateSystem.ZoneInfo.OriginLatitude)));
                        projectionElement.Add(new XElement("CentralLongitude", GetValidOrNullDouble(definition.CoordinateSystem.ZoneInfo.OriginLongitude)));
                        projectionElement.Add(new XElement("FalseNorthing", GetValidOrNullDouble(definition.CoordinateSystem.ZoneInfo.OriginNorth)));
                        projectionElement.Add(new XElement("FalseEasting", GetValidOrNullDouble(definition.CoordinateSystem.ZoneInfo.OriginEast)));
                        projectionElement.Add(new XElement("FerroConstant", GetValidOrNullDouble(definition.CoordinateSystem.ZoneInfo.FerroConstant.ToDegrees())));
                    }
                    break;

                case projectionType.Lambert2Parallel:
                case projectionType.AlbersEqualAreaConic:
                    {
                        projectionElement.Add(new XElement("CentralLatitude", GetValidOrNullDouble(definition.CoordinateSystem.ZoneInfo.OriginLatitude)));
                        projectionElement.Add(new XElement("CentralLongitude", GetValidOrNullDouble(definition.CoordinateSystem.ZoneInfo.OriginLongitude)));
                        projectionElement.Add(new XElement("FalseNorthing", GetValidOrNullDouble(definition.CoordinateSystem.ZoneInfo.OriginNorth)));
                        projectionElement.Add(new XElement("FalseEasting", GetValidOrNullDouble(definition.CoordinateSystem.ZoneInfo.OriginEast)));
                        projectionElement.Add(new XElement("Parallel1", GetValidOrNullDouble(definition.CoordinateSystem.ZoneInfo?.NorthParallel.ToDegrees())));
                        projectionElement.Add(new XElement("Parallel2", GetValidOrNullDouble(definition.CoordinateSystem.ZoneInfo?.SouthParallel.ToDegrees())));                        
                    }
                    break;

                case projectionType.UnitedKingdomNationalGrid:
                    {
                        // A missing file name becomes an empty string before the pattern is
                        // removed, so the element is written empty rather than left out.
                        string northGridName = Regex.Replace((definition.CoordinateSystem.ZoneInfo.NorthGridFileName ?? string.Empty), ".pgf", string.Empty, RegexOptions.IgnoreCase);
                        string eastGridName = Regex.Replace((definition.CoordinateSystem.ZoneInfo.EastGridFileName ?? string.Empty), ".pgf", string.Empty, RegexOptions.IgnoreCase);

                        projectionElement.Add(new XElement("NorthGridFile", northGridName));
                        projectionElement.Add(new XElement("EastGridFile", eastGridName));
                    }
                    break;

                case projectionType.ProjectionGrid:
                    {
                        var projectionGridName = Regex.Replace((definition.CoordinateSystem.ZoneInfo.GridFileName ?? string.Empty), ".pjg", string.Empty, RegexOptions.IgnoreCase);

                        projectionElement.Add(new XElement("ProjectionGridFile", projectionGridName));
                    }
                    break;

                case projectionType.SnakeGrid:
                    {
                        var snakeGridName = Regex.Replace((definition.CoordinateSystem.ZoneInfo.SnakeGridFileName ?? string.Empty), ".dat", string.Empty, RegexOptions.IgnoreCase);

                        projectionElement.Add(new XElement("SnakeGridParameterFile", snakeGridName));
                    }
                    break;

                case projectionType.Denmark:
                    {
                        // Area names come from ZoneDenmarkSystemToArea; an unmapped system gives
                        // null and an empty Area element.
                        projectionElement.Add(new XElement("Area", this.ZoneDenmarkSystemToArea(definition.CoordinateSystem.ZoneInfo.DenmarkSystem.Value)));
                        projectionElement.Add(new XElement("Scale", GetValidOrNullDouble(definition.CoordinateSystem.ZoneInfo?.OriginScale)));
                        projectionElement.Add(new XElement("CentralLatitude", GetValidOrNullDouble(definition.CoordinateSystem.ZoneInfo.OriginLatitude)));
                        projectionElement.Add(new XElement("CentralLongitude", GetValidOrNullDouble(definition.CoordinateSystem.ZoneInfo.OriginLongitude)));
                        projectionElement.Add(new XElement("FalseNorthing", GetValidOrNullDouble(definition.CoordinateSystem.ZoneInfo.OriginNorth)));
                        projectionElement.Add(new XElement("FalseEasting", GetValidOrNullDouble(definition.CoordinateSystem.ZoneInfo.OriginEast)));
                    }
                    break;
            }

            // Skipped for NoProjection and when there is no zone info.
            if (projectionType != projectionType.NoProjection && definition.CoordinateSystem.ZoneInfo != null)
            {
                var shiftGridFileName = Regex.Replace(definition.CoordinateSystem.ZoneInfo.ShiftGridFileName ?? string.Empty, ".sgf", string.Empty, RegexOptions.IgnoreCase);
                // A missing shift grid file gives an empty string, which SetElementValue keeps as
                // an empty element; only null would remove it.
                projectionElement.SetElementValue("ShiftGridFileName", shiftGridFileName);
            }
        }

        /// <summary>
        /// Maps the zone's south and west flags to one of four orientations, e.g. south and west
        /// set gives IncreasingSouthWest; with no zone info the result is IncreasingNorthEast.
        /// </summary>
        private gridOrientType GetGridOrientation(CoordinateSystemDefinition definition)
        {
            if (definition.CoordinateSystem.ZoneInfo != null)
            {
                if (definition.CoordinateSystem.ZoneInfo.IsSouthGrid && definition.CoordinateSystem.ZoneInfo.IsWestGrid)
                {
                    return gridOrientType.IncreasingSouthWest;
                }
                else if (definition.CoordinateSystem.ZoneInfo.IsSouthGrid && !definition.CoordinateSystem.ZoneInfo.IsWestGrid)
                {
                    return gridOrientType.IncreasingSouthEast;
                }
                else if (!definition.CoordinateSystem.ZoneInfo.IsSouthGrid && definition.CoordinateSystem.ZoneInfo.IsWestGrid)
                {
                    return gridOrientType.IncreasingNorthWest;
                }
                else if (!definition.CoordinateSystem.ZoneInfo.IsSouthGrid && !definition.CoordinateSystem.ZoneInfo.IsWestGrid)
                {
                    return gridOrientType.IncreasingNorthEast;
                }
            }

            return gridOrientType.IncreasingNorthEast;
        }

        /// <summary>
        /// Normalises a double to null when it is null, NaN or equal to MISSING_VALUE by
        /// Double.IsEqual; otherwise returns it unchanged. Null makes XElement write an empty
        /// element.
        /// </summary>
        private double? GetValidOrNullDouble(double? subject)
        {
            double? retVal = null;
            if (subject != null && !Double.IsEqual((double)subject, MISSING_VALUE) && !double.IsNaN((double)subject))
            {
                retVal = subject;
            }

            return retVal;
        }

        /// <summary>
        /// Null or NaN lengths give null; any other length is returned as a number of metres.
        /// </summary>
        private double? GetValidOrNullDouble(Length? subject)
        {
            double? retVal = null;
            if (subject != null && !Length.IsNaN(subject.Value))
            {
                retVal = subject.Value.To(LengthUnit.Meter);
            }

            return retVal;
        }
        /// <summary>
        /// Values equal to this constant count as absent in GetValidOrNullDouble.
        /// </summary>
        private const double MISSING_VALUE = -9.99e+27;

        /// <summary>
        /// Loads the template again for each call and returns its CoordinateSystem element with
        /// Projection/Scale set to scaleValue; callers take its children.
        /// </summary>
        private XElement GetScaleOnlyCoordinateSystem(double scaleValue = 1.0)
        {
            using (var stream = typeof(CreateJobViewModel).Assembly.GetManifestResourceStream("Seltevel.Jobs.DefaultTemplate.jxl"))
            {
                var document = XDocument.Load(stream);

                var environmentElement = document.XPathSelectElement("JOBFile/Environment/CoordinateSystem");
                environmentElement.XPathSelectElement("Projection").SetElementValue("Scale", scaleValue);

                return environmentElement;
            }
        }

        /// <summary>
        /// Maps the definition's datum type to the job enum: Local gives GridDatum, Molodensky and
        /// NoShift give ThreeParameter, RTCM3030 gives RTCMGrid, SevenParameter is kept, and null
        /// or anything else gives NoDatum.
        /// </summary>
        private datumType DatumTypeToType(DatumType? sourceDatumType)
        {
            datumType result = datumType.NoDatum;
            if (sourceDatumType != null)
            {
                switch (sourceDatumType)
                {
                    case DatumType.Local:
                        return datumType.GridDatum;

                    case DatumType.Molodensky:
                    case DatumType.NoShift:
                        return datumType.ThreeParameter;

                    case DatumType.RTCM3030:
                        return datumType.RTCMGrid;

                    case DatumType.SevenParameter:
                        return datumType.SevenParameter;
                    default:
                        return datumType.NoDatum;
                }
            }
            return result;
        }

        /// <summary>
        /// Maps the zone type to the job projection enum; unlisted zone types give NoProjection.
        /// </summary>
        private projectionType ZoneTypeToProjectionType(ZoneInfo zoneInfo)
        {
            // Only used when there is no zone info: a system that is scale-only now stays
            // ScaleOnly, any other becomes NoProjection.
            projectionType result = HasScaleOnlyCoordinateSystem ? projectionType.ScaleOnly : projectionType.NoProjection;
            if (zoneInfo != null)
            {
                switch (zoneInfo.ZoneType)
                {
                    case ZoneType.Cartesian2D:
                        return projectionType.Plane;
                    case ZoneType.CentralCylindric:
                        return projectionType.Mercator;
                    case ZoneType.TransverseCylindric:
                        return projectionType.TransverseMercator;
                    case ZoneType.Conic:
                        // A generic conic zone is Lambert2Parallel only when both parallels are
                        // set, otherwise Lambert1Parallel.
                        return zoneInfo != null && zoneInfo.NorthParallel != null && zoneInfo.SouthParallel != null ? projectionType.Lambert2Parallel : projectionType.Lambert1Parallel;
                    case ZoneType.Conic1Std:
                        return projectionType.Lambert1Parallel;
                    case ZoneType.Conic2Std:
                        return projectionType.Lambert2Parallel;
                    case ZoneType.ObliqueCentralCylindric:
                        return projectionType.ObliqueMercatorAngle;
                    case ZoneType.ObliqueConformalCylindric:
                        return projectionType.ObliqueConformalCylindrical;
                    case ZoneType.ObliqueStereographic:
                        return projectionType.ObliqueStereographic;
                    case ZoneType.PolarStereographic:
                        // Zone system IDs 568 and 566 select UPSNorth and UPSSouth; any other
                        // polar zone becomes PolarStereographic.
                        return zoneInfo.ZoneSystemId == 568 ? projectionType.UPSNorth : zoneInfo.ZoneSystemId == 566 ? projectionType.UPSSouth : projectionType.PolarStereographic;
                    case ZoneType.RDStereographic:
                        return projectionType.RDStereographic;
                    case ZoneType.AlbersConic:
                        return projectionType.AlbersEqualAreaConic;
                    case ZoneType.CassiniSoldner:
                        return projectionType.CassiniSoldner;
                    case ZoneType.Krovak:
                        return projectionType.Krovak;
                    case ZoneType.NewZealand:
                        return projectionType.NewZealandMapGrid;
                    case ZoneType.UnitedKingdom:
                        return projectionType.UnitedKingdomNationalGrid;
                    case ZoneType.Denmark:
                        return projectionType.Denmark;
                    case ZoneType.EOV:
                        return projectionType.HungarianEOV;
                    case ZoneType.StereographicDouble:
                        return projectionType.StereographicDouble;
                    case ZoneType.ProjectionGrid:
                        return projectionType.ProjectionGrid;
                    case ZoneType.SnakeGrid:
                        return projectionType.SnakeGrid;
                    default:
                        return projectionType.NoProjection;
                }
            }
            return result;
        }

        /// <summary>
        /// Grid maps to ProjectionCentre and every other azimuth type maps to Equator.
        /// </summary>
        private azimuthOriginAtType ZoneAzimuthTypeToAzimuthAt(ZoneAzimuthType zoneAzimuthType)
        {
            return zoneAzimuthType == ZoneAzimuthType.Grid ? azimuthOriginAtType.ProjectionCentre : azimuthOriginAtType.Equator;
        }

        /// <summary>
        /// Centre maps to ProjectionCentre; Equator and any other value map to Equator.
        /// </summary>
        private azimuthOriginAtType ZoneOriginTypeToOriginAt(ZoneOriginType zoneOriginType)
        {
            switch (zoneOriginType)
            {
                case ZoneOriginType.Equator:
                    return azimuthOriginAtType.Equator;
                case ZoneOriginType.Centre:
                    return azimuthOriginAtType.ProjectionCentre;
                default:
                    return azimuthOriginAtType.Equator;
            }
        }

        /// <summary>
        /// Returns the area text for three known systems; any other value gives null.
        /// </summary>
        private string ZoneDenmarkSystemToArea(ZoneDenmarkSystem denmarkSystem)
        {
            string result = null;
            switch (denmarkSystem)
            {
                case ZoneDenmarkSystem.Bornholm:
                    result = "Bornholm";
                    break;

                case ZoneDenmarkSystem.Jutland:
                    result = "Jutland";
                    break;

                case ZoneDenmarkSystem.Zealand:
                    result = "Zeeland";
                    break;
            }
            return result;
        }

        /// <summary>
        /// A new dictionary is built on each read, with one display label for each of the four grid
        /// orientations.
        /// </summary>
        public Dictionary<gridOrientType, string> GridOrientations => new Dictionary<gridOrientType, string>()
        {
            {gridOrientType.IncreasingNorthEast, "Increase North-East"},
            {gridOrientType.IncreasingSouthWest, "Increase South-West" },
            {gridOrientType.IncreasingNorthWest, "Increase North-West" },
            {gridOrientType.IncreasingSouthEast, "Increase South-East" }
        };

        /// <summary>
        /// Raises change notices for every derived property, in several batches, then starts the
        /// datum group rebuild, which raises its own notice when done.
        /// </summary>
        private void RaiseAllChanged()
        {
            this.RaisePropertyChanged(
                nameof(CoordinateSystemElement),
                nameof(CoordinateSystemHeader),
                nameof(HasScaleOnlyCoordinateSystem),
                nameof(ScaleFactor));

            this.RaisePropertyChanged(
                nameof(ProjectHeight),
                nameof(UsesProjectHeight),
                nameof(ProjectHeightNeeded),
                nameof(HeightFormatter),
                nameof(CoordinateSystemGroupItems),
                nameof(ProjectionGroupItems));

            this.RaisePropertyChanged(
                nameof(LocalSiteGroupItems),
                nameof(HorizontalAdjustmentGroupItems),
                nameof(VerticalAdjustmentGroupItems));

            this.RaisePropertyChanged(
                nameof(RTXRTKOffsetGroupItems),
                nameof(CombinedScaleFactorGroupItems));

            // The datum group is built on a thread-pool task, so DatumGroupItems updates after
            // this method has returned.
            Task.Run(() =>
            {
                this.SetDatumGroupsAsync();
            });
        }

        /// <summary>
        /// Builds the datum group from the Datum settings, adding reference-frame and
        /// displacement-model rows, then stores it and raises the change notice.
        /// </summary>
        private async Task SetDatumGroupsAsync()
        {
            IList<LabelValueItem> items = new List<LabelValueItem>();

            // With no coordinate system or no Host the group is set to an empty list.
            if (this.CoordinateSystemElement != null && this.Host != null)
            {
                datumType datumType = this.CoordinateSystemElement.GetSetting<datumType>("Datum/Type");
                AddItemToDisplayGroup("Type", this.ToLabel(datumType), ref items);

                string datumScale = this.CoordinateSystemElement.GetSetting("Datum/Scale");
                string syncDatumScale = null;
                if (!string.IsNullOrEmpty(datumScale))
                {
                    // Converts the stored scale to parts per million, rounded to 8 decimals:
                    // "1.0000025" gives "2.5".
                    syncDatumScale = Math.Round((double.Parse(datumScale, CultureInfo.InvariantCulture) - 1) * 1000000, 8).ToString(CultureInfo.InvariantCulture);
                }

                switch (datumType)
                {
                    case datumType.SevenParameter:
                        {                            
                            AddItemToDisplayGroup("Semi-major axis", this.CoordinateSystemElement.GetSetting("Datum/EarthRadius"), ref items, ConversionType.eDistance);
                            AddItemToDisplayGroup("Flattening", this.InverseFlattening(this.CoordinateSystemElement.GetSetting("Datum/Flattening")), ref items);
                            AddItemToDisplayGroup("Translation X", this.CoordinateSystemElement.GetSetting("Datum/TranslationX"), ref items, ConversionType.eDistance);
                            AddItemToDisplayGroup("Translation Y", this.CoordinateSystemElement.GetSetting("Datum/TranslationY"), ref items, ConversionType.eDistance);
                            AddItemToDisplayGroup("Translation Z", this.CoordinateSystemElement.GetSetting("Datum/TranslationZ"), ref items, ConversionType.eDistance);
                            AddItemToDisplayGroup("Rotation X", this.CoordinateSystemElement.GetSetting("Datum/RotationX"), ref items, ConversionType.eRotation);
                            AddItemToDisplayGroup("Rotation Y", this.CoordinateSystemElement.GetSetting("Datum/RotationY"), ref items, ConversionType.eRotation);
                            AddItemToDisplayGroup("Rotation Z", this.CoordinateSystemElement.GetSetting("Datum/RotationZ"), ref items, ConversionType.eRotation);
                            AddItemToDisplayGroup("Scale factor (ppm)", syncDatumScale, ref items);
                        }
                        break;

                    case datumType.ThreeParameter:
                        {
                            AddItemToDisplayGroup("Semi-major axis", this.CoordinateSystemElement.GetSetting("Datum/EarthRadius"), ref items, ConversionType.eDistance);
                            AddItemToDisplayGroup("Flattening", this.InverseFlattening(this.CoordinateSystemElement.GetSetting("Datum/Flattening")), ref items);
                            AddItemToDisplayGroup("Translation X", this.CoordinateSystemElement.GetSetting("Datum/TranslationX"), ref items, ConversionType.eDistance);
                            AddItemToDisplayGroup("Translation Y", this.CoordinateSystemElement.GetSetting("Datum/TranslationY"), ref items, ConversionType.eDistance);
                            AddItemToDisplayGroup("Translation Z", this.CoordinateSystemElement.GetSetting("Datum/TranslationZ"), ref items, ConversionType.eDistance);
                        }
                        break;

                    case datumType.GridDatum:
                        {
                            AddItemToDisplayGroup("Datum grid", this.CoordinateSystemElement.GetSetting("Datum/GridName"), ref items);
                        }
                        break;

                    case datumType.RTCMGrid:
                        {
                            AddItemToDisplayGroup("RTCM grid", this.CoordinateSystemElement.GetSetting("Datum/GridName"), ref items);
                        }
                        break;
                }
                var globalFrameID = this.CoordinateSystemElement.GetSetting("Datum/ReferenceGlobalFrameID");

                if (!string.IsNullOrEmpty(globalFrameID))
                {
                    // The frame is looked up by ID through the coordinates API client; a null
                    // result adds no reference rows.
                    var referenceFrame = await this.coordinatesAPIClient.GetReferenceFrame(globalFrameID);
                    if (referenceFrame != null)
                    {
                        AddItemToDisplayGroup("Global reference datum", referenceFrame.Realization, ref items);
                        AddItemToDisplayGroup("Global reference epoch", referenceFrame.ReferenceEpoch, ref items);
                    }
                }

                this.AddDisplacementModelAndTectonicPlate(this.CoordinateSystemElement, ref items);
            }

            // The field is assigned directly instead of through the DatumGroupItems setter, and
            // the notice is raised explicitly after it.
            datumGroupItems = items;
            this.RaisePropertyChanged(nameof(DatumGroupItems));
        }

        /// <summary>
        /// Adds the displacement model row, showing the localized "None" text when no model is set,
        /// and adds the tectonic plate only for the default model.
        /// </summary>
        private void AddDisplacementModelAndTectonicPlate(XElement coordinateSystemElement, ref IList<LabelValueItem> items)
        {
            var displacementModelName = this.CoordinateSystemElement.GetSetting("Datum/DisplacementModelName");
            AddItemToDisplayGroup("Displacement model", (string.IsNullOrEmpty(displacementModelName) ? this.Host.UI.GetLocalizedText("TC.Common.None") : displacementModelName), ref items);

            // The name is compared with the localized default model name, ignoring case; the plate
            // is read from the environment's JobProperties.
            if (!string.IsNullOrEmpty(displacementModelName) && displacementModelName.Equals(this.Host.UI.GetLocalizedText("TC.Common.DefaultDisplacementModel"), StringComparison.InvariantCultureIgnoreCase))
            {
                AddItemToDisplayGroup("Tectonic plate", this.EnvironmentElement.Element("JobProperties").GetSetting("TectonicPlate"), ref items);
            }
        }

        /// <summary>
        /// Range check for ScaleFactor, delegated to CoordinateSystemHelper.
        /// </summary>
        private void Validate(double value, double min, double max)
        {
            CoordinateSystemHelper.Validate(value, min, max);
        }

        /// <summary>
        /// Range check for ProjectHeight, delegated to CoordinateSystemHelper with the height
        /// symbols of this view model.
        /// </summary>
        private void Validate(Length value, Length min, Length max, IQuantityFormatter formatter)
        {
            CoordinateSystemHelper.Validate(value, min, max, formatter, this.HeightSymbols);
        }
    }
}
