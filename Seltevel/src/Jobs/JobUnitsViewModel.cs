/*
 * Backs a units and display-format settings screen for a job. Every Selected* property reads and
 * writes one named setting of the XML element held in DisplaySettingsElement, and most also push
 * the choice into the inherited formatters. The option dictionaries supply the key/label pairs
 * offered to the user and also act as lookup tables when a stored setting is turned back into a
 * pair. DisplaySettingsElement must be assigned first, because it rebuilds the formatters and
 * infers the unit system, and the Selected* accessors use the element without a null check.
 * Choosing a unit system overwrites six unit settings at once, while the unit-system getter checks
 * the current units and reports the mixed system when they do not all match.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

using Fusion;
using Fusion.Formatting;

using Seltevel.Common;
using Seltevel.ConnectAPI;
using Seltevel.Common.JobService;
using Seltevel.Jobs.JobXMLSchema;
using Seltevel.OtherAPIs;
using Seltevel.Utils;
using System.Text;

namespace Seltevel.Jobs
{
    /// <summary>
    /// The view model for units
    /// </summary>
    public class JobUnitsViewModel : JobBaseViewModel
    {
        /// <summary>
        /// The settings element that every Selected* accessor reads and writes. It stays null until
        /// DisplaySettingsElement is assigned, for example when the designer constructor is used.
        /// </summary>
        private XElement displaySettingsElement;
        /// <summary>
        /// The last unit system set or inferred. The SelectedUnitSystem getter returns it only
        /// while the current units still match that system, and never changes it.
        /// </summary>
        private KeyValuePair<UnitSystem, string> selectedUnitSystem;
        private DecimalPrecision unadulteratedDistancePrecision;

        /// <summary>
        /// For XAML designer
        /// </summary>
        [System.Obsolete("For XAML designer")]
        public JobUnitsViewModel()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="JobUnitsViewModel"/> class.
        /// </summary>
        /// <param name="applicationState">The application state </param>
        /// <param name="attributesClient">The attributes client</param>
        /// <param name="jobConverterClient">The job converter client</param>
        /// <param name="remoteJobConverterClient">The remote job converter client</param>
        /// <param name="logger">The logger</param>
        /// <param name="fileSync">The file sync</param>
        /// <param name="todoSync">The todo sync</param>
        /// <param name="jobServiceClient">The job service client</param>
        /// <param name="coordinatesApiClient">The coordinates API client</param>
        public JobUnitsViewModel(
            IApplicationState applicationState,
            IAttributesClient attributesClient,
            ILocalJobConverterClient jobConverterClient,
            IRemoteJobConverterClient remoteJobConverterClient,
            ILogger logger,
            IFileSynchronizer fileSync,
            ITodoSync todoSync,
            IJobServiceClient jobServiceClient,
            ICoordinatesApiClient coordinatesApiClient)
            : base(applicationState, attributesClient, jobConverterClient, remoteJobConverterClient, logger, fileSync, todoSync, jobServiceClient, coordinatesApiClient)
        {
        }

        /// <summary>
        /// Gets or sets the TBC settings display element.
        /// </summary>
        /// <value>
        /// The display settings element.
        /// </value>
        public XElement DisplaySettingsElement
        {
            get
            {
                return this.displaySettingsElement;
            }

            set
            {
                // The block runs only when SetValue returns true, so assigning the element already
                // held leaves the formatters and the unit system as they are.
                if (this.SetValue(ref this.displaySettingsElement, value, nameof(this.DisplaySettingsElement)))
                {
                    // Formatters are rebuilt from the new element before any change notice, so
                    // bindings that re-read StationingIndexIncrement or FormatGroupItems see
                    // values derived from it.
                    this.SetFormatters(value);
                    this.RaisePropertyChanged(nameof(this.StationingIndexIncrement), nameof(this.FormatGroupItems));

                    // The system is inferred from the distance unit alone and written to the
                    // field, not through SelectedUnitSystem, because that setter would overwrite
                    // the height, temperature, pressure, area and volume settings just loaded. The
                    // getter then reports mixed if those other units disagree.
                    switch (this.SelectedDistanceUnit.Key)
                    {
                        // Metres and any distance key not named below both map to metric.
                        case distUnitsType.Metres: // metric
                        default:
                            this.selectedUnitSystem = this.UnitSystems.Single(ss => ss.Key == UnitSystem.eMetric);
                            break;
                        case distUnitsType.USSurveyFeet: // US
                            this.selectedUnitSystem = this.UnitSystems.Single(ss => ss.Key == UnitSystem.eUS);
                            break;
                        case distUnitsType.InternationalFeet: // Imperial
                            this.selectedUnitSystem = this.UnitSystems.Single(ss => ss.Key == UnitSystem.eImperial);
                            break;
                    }

                    // Announced after the field is set, so listeners read the inferred system and
                    // the header built from it.
                    this.RaisePropertyChanged(nameof(this.SelectedUnitSystem), nameof(this.UnitsHeader));
                }
            }
        }

        #region Displayed labels
        /// <summary>
        /// Gets the units header.
        /// </summary>
        public string UnitsHeader
        {
            get
            {
                // With no element yet, the header is empty instead of reading settings through a
                // null element.
                if (this.DisplaySettingsElement == null)
                {
                    return string.Empty;
                }

                var header = new StringBuilder();
                // The mixed entry has an empty label in UnitSystems, so literal text is written
                // for it instead.
                if (this.SelectedUnitSystem.Key == UnitSystem.eMixed)
                {
                    header.AppendLine("Mixed units");
                }
                else
                {
                    header.AppendLine(this.SelectedUnitSystem.Value);
                }

                // For the US system with US survey feet the result is two lines, "US" and
                // "Distance and grid: US Survey Feet"; AppendLine ends the first with the
                // environment newline.
                header.Append("Distance and grid: " + this.SelectedDistanceUnit.Value);
                return header.ToString();
            }
        }

        /// <summary>
        /// Gets the unit group items.
        /// </summary>
        public IEnumerable<LabelValueItem> UnitGroupItems
        {
            get
            {
                IList<LabelValueItem> items = new List<LabelValueItem>();
                // An empty list is returned while no element is set, which keeps the Selected*
                // getters, which read the element without a null check, from running.
                if (this.DisplaySettingsElement != null)
                {
                    // Each row pairs a fixed label with the display label of the current
                    // selection, not its key.
                    this.AddItemToDisplayGroup("Distance and grid coords", this.SelectedDistanceUnit.Value, ref items);
                    this.AddItemToDisplayGroup("Height", this.SelectedHeightUnit.Value, ref items);
                    this.AddItemToDisplayGroup("Angles", this.SelectedAngleUnit.Value, ref items);
                    // Azimuth format has no Selected* property here, so the raw stored text of the
                    // AzimuthFormat setting is shown as it is.
                    this.AddItemToDisplayGroup("Azimuths", this.DisplaySettingsElement.GetSetting("AzimuthFormat"), ref items);
                    this.AddItemToDisplayGroup("Temperature", this.SelectedTemperatureUnit.Value, ref items);
                    this.AddItemToDisplayGroup("Pressure", this.SelectedPressureUnit.Value, ref items);
                    this.AddItemToDisplayGroup("Grade", this.SelectedGradeUnit.Value, ref items);
                    this.AddItemToDisplayGroup("Area", this.SelectedAreaUnit.Value, ref items);
                    this.AddItemToDisplayGroup("Volume", this.SelectedVolumeUnit.Value, ref items);
                }

                return items;
            }
        }

        /// <summary>
        /// Gets the format group items.
        /// </summary>
        public IEnumerable<LabelValueItem> FormatGroupItems
        {
            get
            {
                IList<LabelValueItem> items = new List<LabelValueItem>();
                // Same guard as the unit rows: no element, no rows.
                if (this.DisplaySettingsElement != null)
                {
                    // Values shown are the labels of the selected precision pairs, for example
                    // "0.001" for three decimals or "1/16\"" for a sixteenth in feet.
                    this.AddItemToDisplayGroup("Distance display", this.SelectedDistancePrecision.Value, ref items);
                    this.AddItemToDisplayGroup("Coordinate display", this.SelectedCoordinatePrecision.Value, ref items);
                    this.AddItemToDisplayGroup("Area display", this.SelectedAreaPrecision.Value, ref items);
                    this.AddItemToDisplayGroup("Volume display", this.SelectedVolumePrecision.Value, ref items);
                    this.AddItemToDisplayGroup("Angle display", this.SelectedAnglePrecision.Value, ref items);
                    this.AddItemToDisplayGroup("Lat / Long", this.SelectedLatLonFormat.Value, ref items);
                    this.AddItemToDisplayGroup("Coordinate order", this.SelectedCoordinateOrder.Value, ref items);
                    this.AddItemToDisplayGroup("Time format", this.SelectedTimeFormat.Value, ref items);
                    this.AddItemToDisplayGroup("Laser VA display", this.SelectedLaserVAOption.Value, ref items);
                    this.AddItemToDisplayGroup("Station display", this.SelectedStationingFormat.Value, ref items);
                    // The increment row exists only while the stationing format is station index,
                    // the same condition under which StationingIndexIncrement accepts writes.
                    if (this.ShowStationingIndexOffset)
                    {
                        Length stationIndexIncrement = this.StationingIndexIncrement;
                        // The increment is held in metres and formatted by the distance formatter
                        // with the distance symbols, so a stored 20 appears in the chosen distance
                        // unit and precision.
                        this.AddItemToDisplayGroup("Stationing index increment", this.DistanceFormatter.ToString(stationIndexIncrement, this.DistanceSymbols), ref items);
                    }
                }

                return items;
            }
        }

        /// <summary>
        /// Gets the enumerable collection of Unit Systems (water fall pattern)
        /// </summary>
        public Dictionary<UnitSystem, string> UnitSystems
        {
            get
            {
                // A new dictionary is built on each read. SelectedUnitSystem's fallback calls
                // First() on it, and eMixed is the first entry added.
                return new Dictionary<UnitSystem, string>
                {
                    { UnitSystem.eMixed, string.Empty },
                    { UnitSystem.eUS, "US" },
                    { UnitSystem.eMetric, "Metric" },
                    { UnitSystem.eImperial, "Imperial" }
                };
            }
        }

        /// <summary>
        /// Gets the enumerable collection of distance units and displayed value
        /// </summary>
        public Dictionary<DecimalPrecision, string> DistancePrecisions
        {
            get
            {
                // The four decimal precisions are offered for every distance unit.
                var items = new Dictionary<DecimalPrecision, string>
                {
                    { DecimalPrecision.One, "0.1" },
                    { DecimalPrecision.Two, "0.01" },
                    { DecimalPrecision.Three, "0.001" },
                    { DecimalPrecision.Four, "0.0001" }
                };

                // inches has different list
                if (this.SelectedDistanceUnit.Key != distUnitsType.Metres)
                {
                    // For either feet unit the five fractional inch precisions are appended,
                    // giving nine entries; with metres only the four decimal entries remain, which
                    // is why SelectedDistancePrecision falls back to Three when a stored fraction
                    // is not in this list.
                    items.Add(DecimalPrecision.Half, "1/2\"");
                    items.Add(DecimalPrecision.Quarter, "1/4\"");
                    items.Add(DecimalPrecision.Eighth, "1/8\"");
                    items.Add(DecimalPrecision.Sixteenth, "1/16\"");
                    items.Add(DecimalPrecision.ThirtySecond, "1/32\"");
                }

                return items;
            }
        }

        /// <summary>
        /// Gets the distance symbols.
        /// </summary>
        public UnitSymbols DistanceSymbols
        {
            get
            {
                // The symbol getters forward to the inherited formatters, so they follow whatever
                // unit SetFormatters or the unit setters last gave them.
                return this.formatters.DistanceSymbols;
            }
        }

        /// <summary>
        /// Gets the height symbols.
        /// </summary>
        public UnitSymbols HeightSymbols
        {
            get
            {
                return this.formatters.HeightSymbols;
            }
        }

        /// <summary>
        /// Gets the angle symbols.
        /// </summary>
        public UnitSymbols AngleSymbols
        {
            get
            {
                return this.formatters.AngleSymbols;
            }
        }

        /// <summary>
        /// Gets the enumerable collection of decimal precisions and displayed value
        /// </summary>
        public Dictionary<DecimalPrecision, string> DecimalPrecisions
        {
            get
            {
                // Shared by the coordinate, area and volume precisions; unlike DistancePrecisions
                // it never includes fractional entries.
                return new Dictionary<DecimalPrecision, string>
                {
                    { DecimalPrecision.One, "0.1" },
                    { DecimalPrecision.Two, "0.01" },
                    { DecimalPrecision.Three, "0.001" },
                    { DecimalPrecision.Four, "0.0001" }
                };
            }
        }

        /// <summary>
        /// Gets the enumerable collection of angle precision and displayed value
        /// </summary>
        public Dictionary<angleDPs, string> AnglePrecisions
        {
            get
            {
                var items = new Dictionary<angleDPs, string>();
                // DMS angles offer tenths and whole seconds, every other angle unit offers three
                // to five decimals. Changing the angle unit therefore changes this list, and
                // SelectedAngleUnit announces it.
                if (this.SelectedAngleUnit.Key == angleUnitsType.DMSDegrees)
                {
                    items.Add(angleDPs.Item1, "0.1\"");
                    items.Add(angleDPs.Item0, "1\"");
                }
                else
                {
                    items.Add(angleDPs.Item3, "0.001");
                    items.Add(angleDPs.Item4, "0.0001");
                    items.Add(angleDPs.Item5, "0.00001");
                }

                return items;
            }
        }

        /// <summary>
        /// Gets the enumerable collection of units and displayed value
        /// </summary>
        public Dictionary<distUnitsType, string> DistanceUnits
        {
            get
            {
                // Also serves height: SelectedHeightUnit resolves its setting against this same
                // dictionary.
                return new Dictionary<distUnitsType, string>
                {
                    { distUnitsType.Metres, "Meters" },
                    { distUnitsType.InternationalFeet, "International Feet" },
                    { distUnitsType.USSurveyFeet, "US Survey Feet" },
                };
            }
        }

        /// <summary>
        /// Gets the enumerable collection of angle and displayed value
        /// </summary>
        public Dictionary<angleUnitsType, string> AngleUnits
        {
            get
            {
                // SelectedLatLonFormat resolves its setting against this dictionary rather than
                // LatLonFormat.
                return new Dictionary<angleUnitsType, string>
                {
                    { angleUnitsType.DecimalDegrees, "DDD.dddddddd" },
                    { angleUnitsType.DMSDegrees, "DDD.MMSS" },
                    { angleUnitsType.Gons, "Gons" },
                    { angleUnitsType.Mils, "Mils" },
                };
            }
        }

        /// <summary>
        /// Gets the enumerable collection of lat lon format and displayed value
        /// </summary>
        public Dictionary<angleUnitsType, string> LatLonFormat
        {
            get
            {
                // Only the two degree formats are offered for latitude and longitude.
                // SelectedAngleUnit copies its choice here when it is one of these two.
                return new Dictionary<angleUnitsType, string>
                {
                    { angleUnitsType.DecimalDegrees, "DDD.dddddddd" },
                    { angleUnitsType.DMSDegrees, "DDD.MMSS" },
                };
            }
        }

        /// <summary>
        /// Gets the enumerable collection of coordinate order and displayed value
        /// </summary>
        public Dictionary<coordOrderType, string> CoordinateOrders
        {
            get
            {
                // The key, not the label, is what SelectedCoordinateOrder stores in the element.
                return new Dictionary<coordOrderType, string>
                {
                    {
                        coordOrderType.NorthEastElevation,
                        "North-East-Elevation"
                    },
                    {
                        coordOrderType.EastNorthElevation,
                        "East-North-Elevation"
                    },
                    { coordOrderType.YXZ, "Y-X-Z (Y = North)" },
                    { coordOrderType.XYZ, "X-Y-Z (Y = North)" },
                };
            }
        }

        /// <summary>
        /// Gets the enumerable collection of temperature and displayed value
        /// </summary>
        public Dictionary<tempUnitsType, string> TemperatureUnits
        {
            get
            {
                // Temperature is not pushed to a formatter. It only feeds the settings element and
                // the unit-system check: Celsius for metric, Fahrenheit for US and Imperial.
                return new Dictionary<tempUnitsType, string>
                {
                    { tempUnitsType.Celsius, "Celcius" },
                    { tempUnitsType.Fahrenheit, "Fahrenheit" },
                };
            }
        }

        /// <summary>
        /// Gets the enumerable collection of pressure unit and displayed value
        /// </summary>
        public Dictionary<pressUnitsType, string> PressureUnits
        {
            get
            {
                // Pressure separates US from Imperial in the unit-system check. US needs InchHg,
                // Imperial needs MilliBar, and metric accepts anything but InchHg, so mmHg still
                // counts as metric.
                return new Dictionary<pressUnitsType, string>
                {
                    { pressUnitsType.MilliBar, "Millibar" },
                    { pressUnitsType.InchHg, "Inch mercury" },
                    { pressUnitsType.mmHg, "Millimeter mercury" },
                };
            }
        }

        /// <summary>
        /// Gets the enumerable collection of grade and displayed value
        /// </summary>
        public Dictionary<gradeUnitsType, string> GradeUnits
        {
            get
            {
                // Grade takes no part in the unit-system check, so changing it never makes the
                // system mixed.
                return new Dictionary<gradeUnitsType, string>
                {
                    { gradeUnitsType.Angle, "Angle" },
                    { gradeUnitsType.Percentage, "Percent" },
                    { gradeUnitsType.RatioRiseRun, "Ratio - Rise : Run" },
                    { gradeUnitsType.RatioRunRise, "Ratio - Run : Rise" },
                };
            }
        }

        /// <summary>
        /// Gets the enumerable collection of area unit and displayed value
        /// </summary>
        public Dictionary<areaUnitsType, string> AreaUnits
        {
            get
            {
                // Areas accepted by the unit-system check: square metres or hectares for metric;
                // square US survey feet or yards for US; square international feet, yards or
                // square miles for Imperial. Acres match none of the three named systems.
                return new Dictionary<areaUnitsType, string>
                {
                    { areaUnitsType.Acres, "Acres" },
                    { areaUnitsType.Hectares, "Hectares" },
                    { areaUnitsType.SquareFeet, "Square international feet" },
                    { areaUnitsType.SquareMetres, "Square meters" },
                    { areaUnitsType.SquareMiles, "Square miles" },
                    { areaUnitsType.SquareYards, "Square international yards" },
                    { areaUnitsType.SquareUSSurveyFeet, "Square US survey feet" },
                    { areaUnitsType.SquareUSSurveyYards, "Square US survey yards" },
                };
            }
        }

        /// <summary>
        /// Gets the enumerable collection of volume unit and displayed value
        /// </summary>
        public Dictionary<volumeUnitsType, string> VolumeUnits
        {
            get
            {
                // Volumes accepted by the unit-system check: cubic metres only for metric; cubic
                // US survey feet or yards or US acre-feet for US; cubic international feet or
                // yards or acre feet for Imperial.
                return new Dictionary<volumeUnitsType, string>
                {
                    { volumeUnitsType.CubicMetres, "Cubic meters" },
                    { volumeUnitsType.CubicFeet, "Cubic international feet" },
                    { volumeUnitsType.CubicYards, "Cubic international yards" },
                    { volumeUnitsType.CubicUSSurveyFeet, "Cubic US survey feet" },
                    { volumeUnitsType.CubicUSSurveyYards, "Cubic US survey yards" },
                    { volumeUnitsType.AcreFeet, "Acre feet" },
                    { volumeUnitsType.USAcreFeet, "US acre-feet" },
                };
            }
        }

        /// <summary>
        /// Gets the enumerable collection of stationing format and displayed value
        /// </summary>
        public Dictionary<stationingFormatType, string> StationingFormats
        {
            get
            {
                // Only the StationIndex key makes ShowStationingIndexOffset true, which enables
                // the increment row and the StationingIndexIncrement setter.
                return new Dictionary<stationingFormatType, string>
                {
                    { stationingFormatType.Item10000, "1000.0" },
                    { stationingFormatType.Item100001, "10+00.0" },
                    { stationingFormatType.Item100002, "1+000.0" },
                    { stationingFormatType.StationIndex, "Station index" },
                };
            }
        }

        /// <summary>
        /// Gets the enumerable collection of laser vertical angle and displayed value
        /// </summary>
        public Dictionary<verticalAngleType, string> LaserVAOptions
        {
            get
            {
                // Stored under the LaserVADisplay setting; nothing in this class passes it to a
                // formatter.
                return new Dictionary<verticalAngleType, string>
                {
                    { verticalAngleType.VerticalAngle, "Vertical angle" },
                    { verticalAngleType.Inclination, "Inclination" },
                };
            }
        }

        /// <summary>
        /// Gets the enumerable collection of time format and displayed value
        /// </summary>
        public Dictionary<timeFormatType, string> TimeFormats
        {
            get
            {
                // Stored under the TimeFormat setting, again without a formatter update.
                return new Dictionary<timeFormatType, string>
                {
                    { timeFormatType.Local, "Local date/time" },
                    { timeFormatType.UTC, "UTC time" },
                    { timeFormatType.GPSWeekSec, "GPS week/sec" },
                };
            }
        }
        #endregion

        #region Selected values
        /// <summary>
        /// Gets or sets the dialog units group.
        /// </summary>
        public KeyValuePair<UnitSystem, string> SelectedUnitSystem
        {
            get
            {
                // unitsOk starts true, so eMixed, or any key the switch does not name, is returned
                // unchanged.
                var unitsOk = true;
                switch (this.selectedUnitSystem.Key)
                {
                    // Metric example: metres for distance and height, Celsius, millibar, hectares
                    // and cubic metres pass. Switching the area to acres makes the check fail and
                    // the fallback is returned, while the field still holds metric.
                    case UnitSystem.eMetric:
                        unitsOk = this.SelectedDistanceUnit.Key == distUnitsType.Metres &&
                                  this.SelectedHeightUnit.Key == distUnitsType.Metres &&
                                  this.SelectedTemperatureUnit.Key == tempUnitsType.Celsius &&
                                  this.SelectedPressureUnit.Key != pressUnitsType.InchHg &&
                                  (this.SelectedAreaUnit.Key == areaUnitsType.SquareMetres ||
                                  this.SelectedAreaUnit.Key == areaUnitsType.Hectares) &&
                                  this.SelectedVolumeUnit.Key == volumeUnitsType.CubicMetres;
                        break;
                    case UnitSystem.eUS:
                        // US requires US survey feet for both distance and height and InchHg; any
                        // international-feet unit fails here.
                        unitsOk = this.SelectedDistanceUnit.Key == distUnitsType.USSurveyFeet &&
                                  this.SelectedHeightUnit.Key == distUnitsType.USSurveyFeet &&
                                  this.SelectedTemperatureUnit.Key == tempUnitsType.Fahrenheit &&
                                  this.SelectedPressureUnit.Key == pressUnitsType.InchHg &&
                                  (this.SelectedAreaUnit.Key == areaUnitsType.SquareUSSurveyFeet ||
                                  this.SelectedAreaUnit.Key == areaUnitsType.SquareUSSurveyYards) &&
                                  (this.SelectedVolumeUnit.Key == volumeUnitsType.CubicUSSurveyFeet ||
                                  this.SelectedVolumeUnit.Key == volumeUnitsType.CubicUSSurveyYards ||
                                  this.SelectedVolumeUnit.Key == volumeUnitsType.USAcreFeet);
                        break;
                    case UnitSystem.eImperial:
                        // Imperial requires international feet and millibar, so it differs from US
                        // both in the foot and in pressure.
                        unitsOk = this.SelectedDistanceUnit.Key == distUnitsType.InternationalFeet &&
                                  this.SelectedHeightUnit.Key == distUnitsType.InternationalFeet &&
                                  this.SelectedTemperatureUnit.Key == tempUnitsType.Fahrenheit &&
                                  this.SelectedPressureUnit.Key == pressUnitsType.MilliBar &&
                                  (this.SelectedAreaUnit.Key == areaUnitsType.SquareFeet ||
                                  this.SelectedAreaUnit.Key == areaUnitsType.SquareYards ||
                                  this.SelectedAreaUnit.Key == areaUnitsType.SquareMiles) &&
                                  (this.SelectedVolumeUnit.Key == volumeUnitsType.CubicFeet ||
                                  this.SelectedVolumeUnit.Key == volumeUnitsType.CubicYards ||
                                  this.SelectedVolumeUnit.Key == volumeUnitsType.AcreFeet);
                        break;
                }

                // check the unit combination
                if (unitsOk)
                {
                    // Every unit matched the stored system, so it is reported as it is.
                    return this.selectedUnitSystem;
                }
                else
                {
                    // The fallback is the first entry of a fresh UnitSystems dictionary, eMixed as
                    // added. The field is left unchanged, so restoring matching units brings the
                    // stored system back.
                    return this.UnitSystems.First();
                }
            }

            set
            {
                // SetValue is given the field, so whether the units get overwritten depends on the
                // stored system, not on what the getter last reported.
                if (this.SetValue(ref this.selectedUnitSystem, value, nameof(this.SelectedUnitSystem)))
                {
                    // Each assignment goes through the matching Selected* setter, so each writes
                    // its setting, updates formatters where that setter does, and raises its own
                    // notices. eMixed has no case and leaves the units as they are.
                    switch (value.Key)
                    {
                        // Metric picks millibar, which the getter also accepts, and square metres
                        // rather than hectares.
                        case UnitSystem.eMetric: // metric
                            this.SelectedDistanceUnit = this.DistanceUnits.Single(uu => uu.Key == distUnitsType.Metres);
                            this.SelectedHeightUnit = this.DistanceUnits.Single(uu => uu.Key == distUnitsType.Metres);
                            this.SelectedTemperatureUnit = this.TemperatureUnits.Single(uu => uu.Key == tempUnitsType.Celsius);
                            this.SelectedPressureUnit = this.PressureUnits.Single(uu => uu.Key == pressUnitsType.MilliBar);
                            this.SelectedAreaUnit = this.AreaUnits.Single(uu => uu.Key == areaUnitsType.SquareMetres);
                            this.SelectedVolumeUnit = this.VolumeUnits.Single(uu => uu.Key == volumeUnitsType.CubicMetres);
                            break;
                        case UnitSystem.eUS: // US
                            // US picks the first of each accepted set: square and cubic US survey
                            // feet.
                            this.SelectedDistanceUnit = this.DistanceUnits.Single(uu => uu.Key == distUnitsType.USSurveyFeet);
                            this.SelectedHeightUnit = this.DistanceUnits.Single(uu => uu.Key == distUnitsType.USSurveyFeet);
                            this.SelectedTemperatureUnit = this.TemperatureUnits.Single(uu => uu.Key == tempUnitsType.Fahrenheit);
                            this.SelectedPressureUnit = this.PressureUnits.Single(uu => uu.Key == pressUnitsType.InchHg);
                            this.SelectedAreaUnit = this.AreaUnits.Single(uu => uu.Key == areaUnitsType.SquareUSSurveyFeet);
                            this.SelectedVolumeUnit = this.VolumeUnits.Single(uu => uu.Key == volumeUnitsType.CubicUSSurveyFeet);
                            break;
                        case UnitSystem.eImperial: // Imperial (US and Intl miles differ)
                            this.SelectedDistanceUnit = this.DistanceUnits.Single(uu => uu.Key == distUnitsType.InternationalFeet);
                            this.SelectedHeightUnit = this.DistanceUnits.Single(uu => uu.Key == distUnitsType.InternationalFeet);
                            this.SelectedTemperatureUnit = this.TemperatureUnits.Single(uu => uu.Key == tempUnitsType.Fahrenheit);
                            this.SelectedPressureUnit = this.PressureUnits.Single(uu => uu.Key == pressUnitsType.MilliBar);
                            // Imperial picks square feet and cubic feet out of the wider sets the
                            // getter accepts.
                            this.SelectedAreaUnit = this.AreaUnits.Single(uu => uu.Key == areaUnitsType.SquareFeet);
                            this.SelectedVolumeUnit = this.VolumeUnits.Single(uu => uu.Key == volumeUnitsType.CubicFeet);
                            break;
                    }

                    // UnitsHeader is raised once more after all six units are written, though
                    // several setters already raised it along the way.
                    this.RaisePropertyChanged(nameof(this.UnitsHeader));
                }
            }
        }

        /// <summary>
        /// Gets or sets the selected distance unit.
        /// </summary>
        public KeyValuePair<distUnitsType, string> SelectedDistanceUnit
        {
            get
            {
                // Reads the DistanceUnits setting and resolves it against the DistanceUnits
                // dictionary. Many other getters call this, so the element must already be set.
                return this.DisplaySettingsElement.GetSetting<distUnitsType>(this.DistanceUnits, "DistanceUnits");
            }

            set
            {
                // Written to the element, then to the formatter, then announced.
                // DistancePrecisions and SelectedDistancePrecision are raised because feet and
                // metres offer different precision lists.
                this.DisplaySettingsElement.SetSetting("DistanceUnits", value.Key);
                this.formatters.DistanceUnit = value.Key;
                this.RaisePropertyChanged(nameof(this.SelectedUnitSystem), nameof(this.SelectedDistanceUnit), nameof(this.DistancePrecisions), nameof(this.SelectedDistancePrecision), nameof(this.UnitsHeader), nameof(this.DistanceFormatter));
            }
        }

        /// <summary>
        /// Gets or sets the selected height unit.
        /// </summary>
        public KeyValuePair<distUnitsType, string> SelectedHeightUnit
        {
            get
            {
                // Height shares the distance unit dictionary but has its own HeightUnits setting
                // and its own formatter unit.
                return this.DisplaySettingsElement.GetSetting<distUnitsType>(this.DistanceUnits, "HeightUnits");
            }

            set
            {
                this.DisplaySettingsElement.SetSetting("HeightUnits", value.Key);
                this.formatters.HeightUnit = value.Key;
                this.RaisePropertyChanged(nameof(this.SelectedUnitSystem), nameof(this.SelectedHeightUnit), nameof(this.HeightFormatter), nameof(this.UnitsHeader));
            }
        }

        /// <summary>
        /// Gets or sets the selected angle unit.
        /// </summary>
        public KeyValuePair<angleUnitsType, string> SelectedAngleUnit
        {
            get
            {
                // Resolved against AngleUnits, which lists decimal degrees, DMS, gons and mils.
                return this.DisplaySettingsElement.GetSetting<angleUnitsType>(this.AngleUnits, "AngleUnits");
            }

            set
            {
                // The new angle unit swaps AnglePrecisions between the DMS and decimal sets, hence
                // that notice.
                this.DisplaySettingsElement.SetSetting("AngleUnits", value.Key);
                this.formatters.AngleUnits = value.Key;
                this.RaisePropertyChanged(nameof(this.SelectedAngleUnit), nameof(this.AnglePrecisions));

                // if picking decimal degrees or DMS degrees, set the lat lon format to the same
                if (value.Key == angleUnitsType.DecimalDegrees || value.Key == angleUnitsType.DMSDegrees)
                {
                    // The pair from AngleUnits is passed on as is; its key also exists in
                    // LatLonFormat, so the lat/long setting and formatter follow the angle unit.
                    // Gons and Mils leave the lat/long format unchanged.
                    this.SelectedLatLonFormat = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to display then using quadrant bearings
        /// </summary>
        public bool UseQuadrantBearings
        {
            get
            {
                // True only when the stored AzimuthFormat text equals the QuadrantBearings enum
                // name.
                return this.DisplaySettingsElement.GetSetting("AzimuthFormat") == azimuthFormatType.QuadrantBearings.ToString();
            }

            set
            {
                if (value)
                {
                    // Quadrant bearings force the angle unit to DMS by writing the element
                    // directly, bypassing SelectedAngleUnit, so its formatter push and lat/long
                    // copy do not run here.
                    this.DisplaySettingsElement.SetSetting("AngleUnits", angleUnitsType.DMSDegrees);
                    this.DisplaySettingsElement.SetSetting("AzimuthFormat", azimuthFormatType.QuadrantBearings);
                }
                else
                {
                    // Turning bearings off writes back the angle unit currently read from the
                    // element, which after an earlier true is DMS.
                    this.DisplaySettingsElement.SetSetting("AngleUnits", this.SelectedAngleUnit.Key);
                    this.DisplaySettingsElement.SetSetting("AzimuthFormat", azimuthFormatType.Azimuth);
                }

                // The notice names AngleUnits, not SelectedAngleUnit.
                this.RaisePropertyChanged(nameof(this.UseQuadrantBearings), nameof(this.AngleUnits));
            }
        }

        /// <summary>
        /// Gets or sets the selected lat lon format.
        /// </summary>
        public KeyValuePair<angleUnitsType, string> SelectedLatLonFormat
        {
            get
            {
                // Resolved against AngleUnits rather than the two-entry LatLonFormat list.
                return this.DisplaySettingsElement.GetSetting(this.AngleUnits, "LatitudeLongitudeUnits");
            }

            set
            {
                this.DisplaySettingsElement.SetSetting("LatitudeLongitudeUnits", value.Key);
                // The key is also handed to the formatters as their lat/long unit.
                this.formatters.LatLonUnit = value.Key;
                this.RaisePropertyChanged(nameof(this.SelectedLatLonFormat));
            }
        }

        /// <summary>
        /// Gets or sets the temperature units.
        /// </summary>
        public KeyValuePair<tempUnitsType, string> SelectedTemperatureUnit
        {
            get
            {
                return this.DisplaySettingsElement.GetSetting<tempUnitsType>(this.TemperatureUnits, "TemperatureUnits");
            }

            set
            {
                // Temperature takes part in the unit-system check, so SelectedUnitSystem and the
                // header are announced after each change.
                this.DisplaySettingsElement.SetSetting("TemperatureUnits", value.Key);
                this.RaisePropertyChanged(nameof(this.SelectedUnitSystem), nameof(this.SelectedTemperatureUnit), nameof(this.UnitsHeader));
            }
        }

        /// <summary>
        /// Gets or sets the pressure unit.
        /// </summary>
        public KeyValuePair<pressUnitsType, string> SelectedPressureUnit
        {
            get
            {
                return this.DisplaySettingsElement.GetSetting<pressUnitsType>(this.PressureUnits, "PressureUnits");
            }

            set
            {
                // Pressure also takes part in the check; a move between InchHg and millibar can
                // flip the reported system between US, Imperial and mixed.
                this.DisplaySettingsElement.SetSetting("PressureUnits", value.Key);
                this.RaisePropertyChanged(nameof(this.SelectedUnitSystem), nameof(this.SelectedPressureUnit), nameof(this.UnitsHeader));
            }
        }

        /// <summary>
        /// Gets or sets the grade unit.
        /// </summary>
        public KeyValuePair<gradeUnitsType, string> SelectedGradeUnit
        {
            get
            {
                return this.DisplaySettingsElement.GetSetting<gradeUnitsType>(this.GradeUnits, "GradeUnits");
            }

            set
            {
                // Grade is outside the unit-system check, so only its own property is announced.
                this.DisplaySettingsElement.SetSetting("GradeUnits", value.Key);
                this.RaisePropertyChanged(nameof(this.SelectedGradeUnit));
            }
        }

        /// <summary>
        /// Gets or sets the area unit.
        /// </summary>
        public KeyValuePair<areaUnitsType, string> SelectedAreaUnit
        {
            get
            {
                return this.DisplaySettingsElement.GetSetting<areaUnitsType>(this.AreaUnits, "AreaUnits");
            }

            set
            {
                // Area is part of the check, so the system and header are re-announced.
                this.DisplaySettingsElement.SetSetting("AreaUnits", value.Key);
                this.RaisePropertyChanged(nameof(this.SelectedUnitSystem), nameof(this.SelectedAreaUnit), nameof(this.UnitsHeader));
            }
        }

        /// <summary>
        /// Gets or sets the volume unit.
        /// </summary>
        public KeyValuePair<volumeUnitsType, string> SelectedVolumeUnit
        {
            get
            {
                return this.DisplaySettingsElement.GetSetting<volumeUnitsType>(this.VolumeUnits, "VolumeUnits");
            }

            set
            {
                // Volume is part of the check as well, hence the same three notices.
                this.DisplaySettingsElement.SetSetting("VolumeUnits", value.Key);
                this.RaisePropertyChanged(nameof(this.SelectedUnitSystem), nameof(this.SelectedVolumeUnit), nameof(this.UnitsHeader));
            }
        }

        /// <summary>
        /// Gets or sets the coordinate order.
        /// </summary>
        public KeyValuePair<coordOrderType, string> SelectedCoordinateOrder
        {
            get
            {
                return this.DisplaySettingsElement.GetSetting<coordOrderType>(this.CoordinateOrders, "CoordinateOrder");
            }

            set
            {
                // Only the setting is written; no formatter receives the coordinate order here.
                this.DisplaySettingsElement.SetSetting("CoordinateOrder", value.Key);
                this.RaisePropertyChanged(nameof(this.SelectedCoordinateOrder));
            }
        }

        /// <summary>
        /// Gets or sets the stationing unit.
        /// </summary>
        public KeyValuePair<stationingFormatType, string> SelectedStationingFormat
        {
            get
            {
                return this.DisplaySettingsElement.GetSetting<stationingFormatType>(this.StationingFormats, "StationingFormat");
            }

            set
            {
                this.DisplaySettingsElement.SetSetting("StationingFormat", value.Key);
                // ShowStationingIndexOffset depends on this key, so it is announced to show or
                // hide the increment.
                this.RaisePropertyChanged(nameof(this.SelectedStationingFormat), nameof(this.ShowStationingIndexOffset));
            }
        }

        /// <summary>
        /// Gets the distance formatter.
        /// </summary>
        public IQuantityFormatter DistanceFormatter
        {
            get
            {
                // Announced by SelectedDistanceUnit and SelectedDistancePrecision, the setters
                // that change this formatter's unit or precision.
                return this.formatters.DistanceFormatter;
            }
        }

        /// <summary>
        /// Gets the height formatter.
        /// </summary>
        public IQuantityFormatter HeightFormatter
        {
            get
            {
                // Announced by SelectedHeightUnit and by SelectedDistancePrecision.
                return this.formatters.HeightFormatter;
            }
        }

        /// <summary>
        /// Gets the coordinate formatter.
        /// </summary>
        public IQuantityFormatter CoordinateFormatter
        {
            get
            {
                // Receives its precision from SelectedCoordinatePrecision, which pushes
                // GridCoordinatePrecision; no change notice names this property.
                return this.formatters.CoordinateFormatter;
            }
        }

        /// <summary>
        /// Gets the latitude formatter.
        /// </summary>
        public IQuantityFormatter LatitudeFormatter
        {
            get
            {
                return this.formatters.LatitudeFormatter;
            }
        }

        /// <summary>
        /// Gets the longitude formatter.
        /// </summary>
        public IQuantityFormatter LongitudeFormatter
        {
            get
            {
                return this.formatters.LongitudeFormatter;
            }
        }

        /// <summary>
        /// Gets the rotation formatter.
        /// </summary>
        public IQuantityFormatter RotationFormatter
        {
            get
            {
                return this.formatters.RotationFormatter;
            }
        }

        /// <summary>
        /// Gets the azimuth formatter.
        /// </summary>
        public IQuantityFormatter AzimuthFormatter
        {
            get
            {
                return this.formatters.AzimuthFormatter;
            }
        }

        /// <summary>
        /// Gets or sets the stationing index increment.
        /// </summary>
        public Length StationingIndexIncrement
        {
            get
            {
                // Reads the child element directly with null-conditional access, so a null
                // element, a missing child or an empty value all give zero.
                var indexString = this.DisplaySettingsElement?.Element("StationIndexIncrement")?.Value;
                // The value is always taken as metres: a stored "20" becomes a 20 m length that
                // DistanceFormatter can then show in feet.
                return Length.From(string.IsNullOrEmpty(indexString) ? 0 : indexString.ParseDouble(), LengthUnit.Metres);
            }

            set
            {
                // Writes are dropped unless the stationing format is station index.
                if (this.ShowStationingIndexOffset)
                {
                    // Stored in metres with the invariant culture, so the decimal separator is a
                    // point whatever the user's culture; 6.096 m is written as "6.096".
                    this.DisplaySettingsElement.SetSetting("StationIndexIncrement", value.To(LengthUnit.Metres).ToString(CultureInfo.InvariantCulture));
                    this.RaisePropertyChanged(nameof(this.StationingIndexIncrement));
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether to show stationing index offset.
        /// </summary>
        public bool ShowStationingIndexOffset
        {
            get
            {
                // Reads the element through SelectedStationingFormat, so it too needs the element
                // set.
                return this.SelectedStationingFormat.Key == stationingFormatType.StationIndex;
            }
        }

        /// <summary>
        /// Gets or sets the selected distance precision.
        /// </summary>
        public KeyValuePair<DecimalPrecision, string> SelectedDistancePrecision
        {
            get
            {
                // Three is kept when the stored text is missing or matches none of the codes
                // below.
                var precision = DecimalPrecision.Three;
                var dp = this.DisplaySettingsElement.GetSetting("DistanceDisplayDPs");
                // The codes are "1" to "4" for decimal places and the denominators "8", "16" and
                // "32" for inch fractions. Each test runs separately, but at most one can match.
                if (dp == "1")
                {
                    precision = DecimalPrecision.One;
                }

                if (dp == "2")
                {
                    precision = DecimalPrecision.Two;
                }

                if (dp == "3")
                {
                    precision = DecimalPrecision.Three;
                }

                if (dp == "4")
                {
                    precision = DecimalPrecision.Four;
                }

                if (dp == "8")
                {
                    precision = DecimalPrecision.Eighth;
                }

                if (dp == "16")
                {
                    precision = DecimalPrecision.Sixteenth;
                }

                if (dp == "32")
                {
                    precision = DecimalPrecision.ThirtySecond;
                }

                // The decoded precision must be offered for the current distance unit: a stored
                // "16" read while the unit is metres is not in the four-entry list and becomes
                // Three.
                var precisions = this.DistancePrecisions;
                if (!precisions.ContainsKey(precision))
                {
                    precision = DecimalPrecision.Three;
                }

                // The pair comes from the fresh dictionary, so its label matches the current list,
                // for example 1/16" for Sixteenth in feet.
                return precisions.Single(pp => pp.Key == precision);
            }

            set
            {
                this.unadulteratedDistancePrecision = value.Key;
                // The formatter gets the chosen key directly, before it is encoded for the
                // element.
                this.formatters.DistancePrecision = value.Key;
                string dp;
                // The key is encoded as the text code the getter decodes; anything the switch does
                // not name is stored as "3".
                switch (value.Key)
                {
                    case DecimalPrecision.One:
                        dp = "1";
                        break;
                    case DecimalPrecision.Two:
                    case DecimalPrecision.Half:
                        dp = "2";
                        break;
                    case DecimalPrecision.Three:
                        dp = "3";
                        break;
                    case DecimalPrecision.Four:
                    case DecimalPrecision.Quarter:
                        dp = "4";
                        break;
                    case DecimalPrecision.Eighth:
                        dp = "8";
                        break;
                    case DecimalPrecision.Sixteenth:
                        dp = "16";
                        break;
                    case DecimalPrecision.ThirtySecond:
                        dp = "32";
                        break;
                    default:
                        dp = "3";
                        break;
                }

                this.DisplaySettingsElement.SetSetting("DistanceDisplayDPs", dp);
                // The height formatter is announced too, so views bound to it re-read after a
                // distance precision change.
                this.RaisePropertyChanged(nameof(this.SelectedDistancePrecision), nameof(this.DistanceFormatter), nameof(this.HeightFormatter));
            }
        }

        /// <summary>
        /// Gets or sets the selected coordinate precision.
        /// </summary>
        public KeyValuePair<DecimalPrecision, string> SelectedCoordinatePrecision
        {
            get
            {
                // Only "1" to "4" are decoded; any other stored text, or none, is shown as three
                // decimals.
                var dp = this.DisplaySettingsElement.GetSetting("CoordinateDisplayDPs");
                if (dp == "1")
                {
                    return this.DecimalPrecisions.Single(pp => pp.Key == DecimalPrecision.One);
                }

                if (dp == "2")
                {
                    return this.DecimalPrecisions.Single(pp => pp.Key == DecimalPrecision.Two);
                }

                if (dp == "3")
                {
                    return this.DecimalPrecisions.Single(pp => pp.Key == DecimalPrecision.Three);
                }

                if (dp == "4")
                {
                    return this.DecimalPrecisions.Single(pp => pp.Key == DecimalPrecision.Four);
                }

                return this.DecimalPrecisions.Single(pp => pp.Key == DecimalPrecision.Three);
            }

            set
            {
                string dp;
                // Only the four decimal keys have codes; a fractional key passed in is stored as
                // "3".
                switch (value.Key)
                {
                    case DecimalPrecision.One:
                        dp = "1";
                        break;
                    case DecimalPrecision.Two:
                        dp = "2";
                        break;
                    case DecimalPrecision.Three:
                        dp = "3";
                        break;
                    case DecimalPrecision.Four:
                        dp = "4";
                        break;
                    default:
                        dp = "3";
                        break;
                }

                // The key goes to the formatters' grid coordinate precision before the setting is
                // written.
                this.formatters.GridCoordinatePrecision = value.Key;
                this.DisplaySettingsElement.SetSetting("CoordinateDisplayDPs", dp);
                this.RaisePropertyChanged(nameof(this.SelectedCoordinatePrecision));
            }
        }

        /// <summary>
        /// Gets or sets the selected area precision.
        /// </summary>
        public KeyValuePair<DecimalPrecision, string> SelectedAreaPrecision
        {
            get
            {
                // Same decoding as coordinate precision, falling back to three decimals.
                var dp = this.DisplaySettingsElement.GetSetting("AreaDisplayDPs");
                if (dp == "1")
                {
                    return this.DecimalPrecisions.Single(pp => pp.Key == DecimalPrecision.One);
                }

                if (dp == "2")
                {
                    return this.DecimalPrecisions.Single(pp => pp.Key == DecimalPrecision.Two);
                }

                if (dp == "3")
                {
                    return this.DecimalPrecisions.Single(pp => pp.Key == DecimalPrecision.Three);
                }

                if (dp == "4")
                {
                    return this.DecimalPrecisions.Single(pp => pp.Key == DecimalPrecision.Four);
                }

                return this.DecimalPrecisions.Single(pp => pp.Key == DecimalPrecision.Three);
            }

            set
            {
                string dp;
                // Same encoding as coordinate precision, but the area setter pushes nothing to a
                // formatter.
                switch (value.Key)
                {
                    case DecimalPrecision.One:
                        dp = "1";
                        break;
                    case DecimalPrecision.Two:
                        dp = "2";
                        break;
                    case DecimalPrecision.Three:
                        dp = "3";
                        break;
                    case DecimalPrecision.Four:
                        dp = "4";
                        break;
                    default:
                        dp = "3";
                        break;
                }

                this.DisplaySettingsElement.SetSetting("AreaDisplayDPs", dp);
                this.RaisePropertyChanged(nameof(this.SelectedAreaPrecision));
            }
        }

        /// <summary>
        /// Gets or sets the selected volume precision.
        /// </summary>
        public KeyValuePair<DecimalPrecision, string> SelectedVolumePrecision
        {
            get
            {
                // Same decoding again, against the shared decimal list.
                var dp = this.DisplaySettingsElement.GetSetting("VolumeDisplayDPs");
                if (dp == "1")
                {
                    return this.DecimalPrecisions.Single(pp => pp.Key == DecimalPrecision.One);
                }

                if (dp == "2")
                {
                    return this.DecimalPrecisions.Single(pp => pp.Key == DecimalPrecision.Two);
                }

                if (dp == "3")
                {
                    return this.DecimalPrecisions.Single(pp => pp.Key == DecimalPrecision.Three);
                }

                if (dp == "4")
                {
                    return this.DecimalPrecisions.Single(pp => pp.Key == DecimalPrecision.Four);
                }

                return this.DecimalPrecisions.Single(pp => pp.Key == DecimalPrecision.Three);
            }

            set
            {
                string dp;
                // Same encoding; volume precision, like area, reaches only the settings element.
                switch (value.Key)
                {
                    case DecimalPrecision.One:
                        dp = "1";
                        break;
                    case DecimalPrecision.Two:
                        dp = "2";
                        break;
                    case DecimalPrecision.Three:
                        dp = "3";
                        break;
                    case DecimalPrecision.Four:
                        dp = "4";
                        break;
                    default:
                        dp = "3";
                        break;
                }

                this.DisplaySettingsElement.SetSetting("VolumeDisplayDPs", dp);
                this.RaisePropertyChanged(nameof(this.SelectedVolumePrecision));
            }
        }

        /// <summary>
        /// Gets or sets the selected angle precision.
        /// </summary>
        public KeyValuePair<angleDPs, string> SelectedAnglePrecision
        {
            get
            {
                // Resolved against AnglePrecisions, whose entries depend on whether the angle unit
                // is DMS.
                return this.DisplaySettingsElement.GetSetting<angleDPs>(this.AnglePrecisions, "AngleDisplayDPs");
            }

            set
            {
                this.DisplaySettingsElement.SetSetting("AngleDisplayDPs", value.Key);
                // Also pushed to the formatters' angle precision after the setting is written.
                this.formatters.AnglePrecision = value.Key;
                this.RaisePropertyChanged(nameof(this.SelectedAnglePrecision));
            }
        }

        /// <summary>
        /// Gets or sets the laser vertical angle unit setting.
        /// </summary>
        public KeyValuePair<verticalAngleType, string> SelectedLaserVAOption
        {
            get
            {
                // Resolved against the two LaserVAOptions entries.
                return this.DisplaySettingsElement.GetSetting<verticalAngleType>(this.LaserVAOptions, "LaserVADisplay");
            }

            set
            {
                this.DisplaySettingsElement.SetSetting("LaserVADisplay", value.Key);
                this.RaisePropertyChanged(nameof(this.SelectedLaserVAOption));
            }
        }

        /// <summary>
        /// Gets or sets the time format.
        /// </summary>
        public KeyValuePair<timeFormatType, string> SelectedTimeFormat
        {
            get
            {
                // Resolved against the three TimeFormats entries.
                return this.DisplaySettingsElement.GetSetting<timeFormatType>(this.TimeFormats, "TimeFormat");
            }

            set
            {
                this.DisplaySettingsElement.SetSetting("TimeFormat", value.Key);
                this.RaisePropertyChanged(nameof(this.SelectedTimeFormat));
            }
        }
        #endregion
    }
}
