/*
 * Exposes the COGO-related settings of a job XML environment element for binding, reading and
 * writing values in place inside its CoordinateSystem and JobSettings children. Setting
 * EnvironmentElement hooks change handlers on the CoordinateSystem and DisplaySettings children,
 * rebuilds formatters from DisplaySettings and notifies the dependent properties. After that,
 * later edits to that XML refresh the bindings. Each selector property pairs an option dictionary
 * with a setting path handled by the GetSetting and SetSetting helpers; getters look up the stored
 * value and setters write the key back and raise notifications. CogoGroupItems flattens the same
 * settings into label and value rows.
 */
using Seltevel.Common;
using Seltevel.ConnectAPI;
using Seltevel.OtherAPIs;
using Seltevel.Utils;
using Fusion;
using Fusion.Formatting;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using System.Xml.XPath;
using Seltevel.Jobs.JobXMLSchema;

namespace Seltevel.Jobs
{
    public class JobCogoViewModel : JobBaseViewModel
    {
        [Obsolete("For XAML designer")]
        public JobCogoViewModel() { }
        /// <summary>
        /// All services are passed straight to JobBaseViewModel; this class keeps only the
        /// environment element and IsReadOnly itself.
        /// </summary>
        public JobCogoViewModel(IApplicationState applicationState
            , IAttributesClient attributesClient
            , ILocalJobConverterClient jobConverterClient
            , IRemoteJobConverterClient remoteJobConverterClient
            , ILogger logger
            , IFileSynchronizer fileSync
            , ITodoSync todoSync
            , Common.JobService.IJobServiceClient jobServiceClient
            , ICoordinatesApiClient coordinatesApiClient
            ) : base(applicationState, attributesClient, jobConverterClient, remoteJobConverterClient, logger, fileSync, todoSync
             , jobServiceClient
             , coordinatesApiClient
            )
        {
            
        }

        public bool IsReadOnly { get; set; }

        private XElement environmentElement;
        public XElement EnvironmentElement
        {
            get => environmentElement;
            set
            {
                // The refresh below runs only when SetValue returns true and the new element is
                // non-null, so assigning null updates the field but raises no dependent
                // notifications.
                if (SetValue(ref environmentElement, value, nameof(EnvironmentElement)) && value != null)
                {
                    // Each handler is removed before being added, so a child element that was
                    // already hooked ends up with exactly one subscription. Both lookups read the
                    // child from the new EnvironmentElement.
                    if (CoordinateSystemElement != null) CoordinateSystemElement.Changed -= CoordinateSystemElement_Changed;
                    if (CoordinateSystemElement != null) CoordinateSystemElement.Changed += CoordinateSystemElement_Changed;

                    if (DisplaySettingsElement != null) DisplaySettingsElement.Changed -= DisplaySettingsElement_Changed;
                    if (DisplaySettingsElement != null) DisplaySettingsElement.Changed += DisplaySettingsElement_Changed;

                    // Formatters are rebuilt before notifying, so the MagneticDeclination text
                    // built in CogoGroupItems already uses the new display settings.
                    SetFormatters(DisplaySettingsElement);

                    RaisePropertyChanged(nameof(CogoHeader),
                        nameof(SelectedDistanceDisplayType),
                        nameof(CanEditSeaLevelCorrection),
                        nameof(ApplySeaLevelCorrection),
                        nameof(MagneticDeclination),
                        nameof(JobSettingsElement),
                        nameof(CogoGroupItems));
                }
            }
        }

        /// <summary>
        /// LINQ to XML raises Changed on an element for edits to any of its descendants too, so any
        /// change under DisplaySettings rebuilds the formatters and refreshes the listed
        /// properties.
        /// </summary>
        private void DisplaySettingsElement_Changed(object sender, XObjectChangeEventArgs e)
        {
            SetFormatters(DisplaySettingsElement);

            RaisePropertyChanged(nameof(CogoHeader),
                        nameof(SelectedDistanceDisplayType),
                        nameof(ApplySeaLevelCorrection),
                        nameof(MagneticDeclination),
                        nameof(JobSettingsElement),
                        nameof(CogoGroupItems));
        }

        /// <summary>
        /// Fires for any edit under CoordinateSystem, including those made by this class's own
        /// setters, so bindings refresh even when other code changes the XML. Formatters are left
        /// as they are.
        /// </summary>
        private void CoordinateSystemElement_Changed(object sender, XObjectChangeEventArgs e)
        {
            RaisePropertyChanged(nameof(CogoHeader),
                            nameof(SelectedDistanceDisplayType),
                            nameof(CanEditSeaLevelCorrection),
                            nameof(ApplySeaLevelCorrection),
                            nameof(MagneticDeclination));
        }

        /// <summary>
        /// These three lookups run on every access. They return null when EnvironmentElement is
        /// unset or the named child is missing, and Element returns the first child with that name.
        /// </summary>
        public XElement CoordinateSystemElement => EnvironmentElement?.Element("CoordinateSystem");

        public XElement JobSettingsElement => EnvironmentElement?.Element("JobSettings");

        public XElement DisplaySettingsElement => EnvironmentElement?.Element("DisplaySettings");
        public Fusion.Formatting.UnitSymbols AngleSymbols => formatters.AngleSymbols;

        public IQuantityFormatter LongitudeFormatter => formatters.LongitudeFormatter;

        /// <summary>
        /// Currently this is just the distance display label, or an empty string when that label is
        /// null.
        /// </summary>
        public string CogoHeader
        {
            get
            {
                var sb = new StringBuilder();
                sb.Append(SelectedDistanceDisplayType.Value ?? "");
                return sb.ToString();
            }
        }

        /// <summary>
        /// Builds a new list on each read and returns it empty when JobSettings is absent. Rows
        /// come in a fixed order, and the weight exponent row appears only when neighbourhood
        /// adjustment is applied, so the list has 8 rows in that case and 7 otherwise.
        /// </summary>
        public IEnumerable<LabelValueItem> CogoGroupItems
        {
            get
            {
                IList<LabelValueItem> items = new List<LabelValueItem>();

                if (JobSettingsElement != null)
                {
                    AddItemToDisplayGroup("Distances", SelectedDistanceDisplayType.Value, ref items);
                    AddItemToDisplayGroup("Apply sea level correction", ApplySeaLevelCorrection ? "Yes" : "No", ref items);
                    AddItemToDisplayGroup("Grid coords", SelectedGridOrientation.Value, ref items);
                    AddItemToDisplayGroup("South azimuth (grid)", IsSouthAzimuth ? "Yes" : "No", ref items);
                    AddItemToDisplayGroup("Apply neighborhood adjustment", ApplyNeighborhoodAdjustment ? "Yes" : "No", ref items);

                    if (ApplyNeighborhoodAdjustment)
                    {
                        AddItemToDisplayGroup("Weight exponent", SelectedWeightExponent.Value, ref items);
                    }

                    AddItemToDisplayGroup("Averaging", SelectedAveraging.Value, ref items);
                    // Uses the same formatter and unit symbols exposed as LongitudeFormatter and
                    // AngleSymbols, which SetFormatters fills from DisplaySettings.
                    AddItemToDisplayGroup("Magnetic Declination", formatters.LongitudeFormatter.ToString(MagneticDeclination, formatters.AngleSymbols), ref items);
                }

                return items;
            }
        }

        /// <summary>
        /// Maps each enum value to its display text. The dictionary is rebuilt on every access, and
        /// GetSetting uses it to pick the pair for the stored value.
        /// </summary>
        public Dictionary<distanceDisplayType, string> DistanceDisplayTypes => new Dictionary<distanceDisplayType, string>
        {
            { distanceDisplayType.EllipsoidDistance, "Ellipsoid" },
            { distanceDisplayType.GridDistance, "Grid" },
            { distanceDisplayType.GroundDistance, "Ground" },
        };

        public Dictionary<averagingType, string> AveragingOptions => new Dictionary<averagingType, string>
        {
            { averagingType.Weighted, "Weighted" },
            { averagingType.Unweighted, "Unweighted" },
        };
        
        public KeyValuePair<distanceDisplayType, string> SelectedDistanceDisplayType
        {
            get
            {
                 // Looks up Projection/Distances under CoordinateSystem and returns the matching
                 // pair from DistanceDisplayTypes through the GetSetting helper.
                 return CoordinateSystemElement.GetSetting(DistanceDisplayTypes, "Projection/Distances");
            }
            set
            {
                CoordinateSystemElement.SetSetting("Projection/Distances", value.Key);
                // CogoHeader is derived from this value, so it is notified together with the
                // property itself.
                this.RaisePropertyChanged(nameof(SelectedDistanceDisplayType), nameof(CogoHeader));
            }
        }

        /// <summary>
        /// True only when the CoordinateSystem's LocalSite/Type setting is Grid.
        /// </summary>
        public bool CanEditSeaLevelCorrection => CoordinateSystemElement.GetSetting<localSiteType>("LocalSite/Type") == localSiteType.Grid;

        public bool ApplySeaLevelCorrection
        {
            get
            {
                var appliedSeaLevelCorrection = CoordinateSystemElement.XPathSelectElement("Projection/ApplySeaLevelCorrection");

                var seltCorrectionAppliedValue = appliedSeaLevelCorrection?.Value;

                // A missing element or empty text counts as false. Otherwise bool.Parse accepts
                // True or False in any letter case and throws FormatException on other text, such
                // as 1.
                return !string.IsNullOrEmpty(seltCorrectionAppliedValue) && bool.Parse(seltCorrectionAppliedValue);
            }
            set
            {
                // bool.ToString gives True or False, which reads back through bool.Parse in the
                // getter.
                CoordinateSystemElement.SetSetting("Projection/ApplySeaLevelCorrection", value.ToString(CultureInfo.InvariantCulture));
                this.RaisePropertyChanged();
            }
        }

        public Dictionary<gridOrientType, string> GridOrientations => new Dictionary<gridOrientType, string>
        {
            { gridOrientType.IncreasingNorthEast, "Increase North-East" },
            { gridOrientType.IncreasingSouthWest, "Increase South-West" },
            { gridOrientType.IncreasingNorthWest, "Increase North-West" },
            { gridOrientType.IncreasingSouthEast, "Increase South-East" },
        };

        public KeyValuePair<JobXMLSchema.gridOrientType, string> SelectedGridOrientation
        {
            get
            {
                var currentGridOrientation = CoordinateSystemElement.XPathSelectElement("Projection/GridOrientation")?.Value;
                // Matches the element text against enum names, so stored text IncreasingNorthEast
                // selects the first entry. Missing or unknown text returns the default pair, whose
                // Value is null, and SingleOrDefault cannot find two matches because the keys are
                // distinct.
                return GridOrientations.SingleOrDefault(gg => gg.Key.ToString() == currentGridOrientation);
            }
            set
            {
                CoordinateSystemElement.SetSetting("Projection/GridOrientation", value.Key);
                this.RaisePropertyChanged();
            }
        }

        public bool IsSouthAzimuth
        {
            get
            {
                var appliedSeaLevelCorrection = CoordinateSystemElement.XPathSelectElement("Projection/SouthAzimuth");

                var seltCorrectionAppliedValue = appliedSeaLevelCorrection?.Value;

                // Uses the same parsing rule as ApplySeaLevelCorrection, applied to
                // Projection/SouthAzimuth.
                return !string.IsNullOrEmpty(seltCorrectionAppliedValue) && bool.Parse(seltCorrectionAppliedValue);
            }
            set
            {
                CoordinateSystemElement.SetSetting("Projection/SouthAzimuth", value.ToString(CultureInfo.InvariantCulture));
                this.RaisePropertyChanged();
            }
        }
        public bool ApplyNeighborhoodAdjustment
        {
            get
            {
                // Reads from JobSettings rather than CoordinateSystem; the XML path uses the
                // spelling NeighbourhoodAdjustment.
                var applyNeighborhoodAdjustment = JobSettingsElement.XPathSelectElement("NeighbourhoodAdjustment/Applied");

                var seltCorrectionAppliedValue = applyNeighborhoodAdjustment?.Value;

                return !string.IsNullOrEmpty(seltCorrectionAppliedValue) && bool.Parse(seltCorrectionAppliedValue);
            }
            set
            {
                JobSettingsElement.SetSetting("NeighbourhoodAdjustment/Applied", value.ToString(CultureInfo.InvariantCulture));
                this.RaisePropertyChanged();
            }
        }

        public Dictionary<WeightExponent, string> WeightExponents => new Dictionary<WeightExponent, string>
        {
            { WeightExponent.e0_5, "0.5" },
            { WeightExponent.e1_0, "1.0" },
            { WeightExponent.e1_5, "1.5" },
            { WeightExponent.e2_0, "2.0" },
        };
        public KeyValuePair<WeightExponent, string> SelectedWeightExponent
        {
            get
            {
                // WeightExponent lives under the same NeighbourhoodAdjustment node as Applied, and
                // CogoGroupItems lists it only when Applied is true.
                return JobSettingsElement.GetSetting(WeightExponents, "NeighbourhoodAdjustment/WeightExponent");
            }
            set
            {
                JobSettingsElement.SetSetting("NeighbourhoodAdjustment/WeightExponent", value.Key);
                this.RaisePropertyChanged();
            }
        }

        public Angle MagneticDeclination
        {
            get
            {
                var magneticDeclinationString = CoordinateSystemElement.XPathSelectElement("Projection/MagneticDeclination")?.Value;

                double magneticDeclination;

                // The stored text is taken as decimal degrees. Missing text, or text that
                // TryParseDouble rejects, yields NullAngle instead of throwing.
                if (!string.IsNullOrEmpty(magneticDeclinationString) && magneticDeclinationString.TryParseDouble(out magneticDeclination))
                {
                    return Angle.From(magneticDeclination, AngleUnit.eDegrees);
                }

                return NullAngle;
            }
            set
            {
                // NaN angles are written as null. Other angles are converted to degrees and
                // formatted with the invariant culture, so 2.5 degrees is stored as 2.5 rather
                // than 2,5 on a system that uses a comma as the decimal separator.
                CoordinateSystemElement.SetSetting("Projection/MagneticDeclination", Angle.IsNaN(value) ? null : value.To(AngleUnit.eDegrees).ToString(CultureInfo.InvariantCulture));
                this.RaisePropertyChanged();
            }
        }

        public KeyValuePair<Jobs.JobXMLSchema.averagingType, string> SelectedAveraging
        {
            get
            {
                // Averaging sits directly under JobSettings, not inside a sub-element.
                return JobSettingsElement.GetSetting(AveragingOptions, "Averaging");
            }
            set
            {
                JobSettingsElement.SetSetting("Averaging",value.Key);
                this.RaisePropertyChanged();
            }
        }
    }
}
