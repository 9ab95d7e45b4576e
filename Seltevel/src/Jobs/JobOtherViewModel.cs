/*
 * Presents and edits the job's other settings held in an environment XML element: descriptions, a
 * base-code attribute option, a point-name range and a measured-point CSV file. Assigning
 * EnvironmentElement is the entry point. It exposes the JobSettings and JobProperties children,
 * which the setting properties read and write directly, and it derives two in-memory flags from
 * what is already stored. The group-item properties turn the current settings into label/value
 * rows and rebuild them on each read, so raising their change notifications is what refreshes
 * them. Turning a section off clears its stored values.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using Seltevel.Common;
using Seltevel.ConnectAPI;
using Seltevel.OtherAPIs;
using Seltevel.Utils;

namespace Seltevel.Jobs
{
    public class JobOtherViewModel : JobBaseViewModel
    {
        #region Fields

        /// <summary>
        /// Root of the job's environment XML. The settings below live in its JobSettings or
        /// JobProperties child.
        /// </summary>
        private XElement environmentElement;
        /// <summary>
        /// The descriptions and CSV-file switches are kept only in these fields, not in the XML.
        /// EnvironmentElement recomputes them from whether the related values are stored.
        /// </summary>
        private bool useDescriptions;
        private bool enableCSVAppender;

        #endregion

        #region Constructor

        [Obsolete("For XAML designer")]
        public JobOtherViewModel() : base()
        {
        }

        /// <summary>
        /// Every service goes unchanged to JobBaseViewModel.
        /// </summary>
        public JobOtherViewModel(IApplicationState applicationState,
            IAttributesClient attributesClient,
            ILocalJobConverterClient jobConverterClient,
            IRemoteJobConverterClient remoteJobConverterClient,
            ILogger logger,
            IFileSynchronizer fileSync,
            ITodoSync todoSync,
            Common.JobService.IJobServiceClient jobServiceClient,
            ICoordinatesApiClient coordinatesApiClient)
            : base(applicationState, attributesClient, jobConverterClient, remoteJobConverterClient, logger, fileSync, todoSync, jobServiceClient, coordinatesApiClient)
        {
        }

        #endregion

        #region Properties

        public bool IsReadOnly { get; set; }

        public XElement EnvironmentElement
        {
            get => environmentElement;

            set
            {
                // The derived flags and notifications run only when SetValue returns true, and
                // only after the new element is stored, so Description1, Description2 and
                // CSVFileName are read from it. Example: a JobSettings with Description1 "Pole"
                // and no CSV name gives UseDescriptions true and EnableCSVAppender false.
                if (SetValue(ref environmentElement, value))
                {
                    if (value != null)
                    {
                        UseDescriptions = !string.IsNullOrEmpty(Description1) ||
                                          !string.IsNullOrEmpty(Description2);

                        EnableCSVAppender = !string.IsNullOrEmpty(CSVFileName);

                        // The group-item lists also depend on the new element, so they are raised
                        // here for bound views to read them again.
                        RaisePropertyChanged("OtherHeader", "JobPropertiesElement", "JobSettingsElement");

                        RaisePropertyChanged(
                            "DescriptionsGroupItems",
                            "FeatureLibraryGroupItems",
                            "PointNameRangeGroupItems",
                            "CSVAppenderGroupItems");
                    }
                }
            }
        }

        public XElement JobSettingsElement => EnvironmentElement?.Element("JobSettings");

        public XElement JobPropertiesElement => EnvironmentElement?.XPathSelectElement("JobProperties");

        /// <summary>
        /// Lists the enabled sections in a fixed order. With descriptions and CSV on and no point
        /// range, it gives "Descriptions, CSV file"; with nothing enabled, it gives an empty
        /// string.
        /// </summary>
        public string OtherHeader
        {
            get
            {
                var strBuilder = new List<string>();

                if (UseDescriptions)
                {
                    strBuilder.Add("Descriptions");
                }

                if (ApplyPointNameRange)
                {
                    strBuilder.Add("Point range");
                }

                if (EnableCSVAppender)
                {
                    strBuilder.Add("CSV file");
                }

                return string.Join(", ", strBuilder);
            }
        }

        /// <summary>
        /// Yields nothing when there is no JobSettings element. Otherwise it always has the on/off
        /// row, plus the two labels only when descriptions are in use.
        /// </summary>
        public IEnumerable<LabelValueItem> DescriptionsGroupItems
        {
            get
            {
                IList<LabelValueItem> destination = new List<LabelValueItem>();
                if (JobSettingsElement != null)
                {
                    AddItemToDisplayGroup("Use descriptions", UseDescriptions ? "Yes" : "No", ref destination);

                    if (UseDescriptions)
                    {
                        AddItemToDisplayGroup("Label one", Description1, ref destination);

                        AddItemToDisplayGroup("Label two", Description2, ref destination);
                    }
                }
                return destination;
            }
        }

        /// <summary>
        /// Has a single row whenever JobSettings exists.
        /// </summary>
        public IEnumerable<LabelValueItem> FeatureLibraryGroupItems
        {
            get
            {
                IList<LabelValueItem> destination = new List<LabelValueItem>();
                if (JobSettingsElement != null)
                {
                    AddItemToDisplayGroup("Use attributes of base code", UseAttributesOfBaseCode ? "Yes" : "No", ref destination);
                }
                return destination;
            }
        }

        /// <summary>
        /// Reads JobProperties rather than JobSettings. An unset bound becomes a null value in its
        /// row instead of a number.
        /// </summary>
        public IEnumerable<LabelValueItem> PointNameRangeGroupItems
        {
            get
            {
                IList<LabelValueItem> destination = new List<LabelValueItem>();
                if (JobPropertiesElement != null)
                {
                    AddItemToDisplayGroup("Apply point name range", ApplyPointNameRange ? "Yes" : "No", ref destination);
                    if (ApplyPointNameRange)
                    {
                        AddItemToDisplayGroup("Minimum point name",
                            MinimumPointName?.ToString(CultureInfo.CurrentCulture), ref destination);

                        AddItemToDisplayGroup("Maximum point name",
                            MaximumPointName?.ToString(CultureInfo.CurrentCulture), ref destination);
                    }
                }
                return destination;
            }
        }

        public IEnumerable<LabelValueItem> CSVAppenderGroupItems
        {
            get
            {
                IList<LabelValueItem> destination = new List<LabelValueItem>();
                if (JobSettingsElement != null)
                {
                    AddItemToDisplayGroup("Add to CSV file", EnableCSVAppender ? "Yes" : "No", ref destination);

                    if (EnableCSVAppender)
                    {
                        AddItemToDisplayGroup("CSV file name", CSVFileName, ref destination);
                    }
                }
                return destination;
            }
        }

        //-- Descriptions -------------------------------------------------------

        public bool UseDescriptions
        {
            get => useDescriptions;

            set
            {
                // Switching descriptions off also removes both stored labels, which keeps the flag
                // consistent with how EnvironmentElement derives it next time: empty labels mean
                // off.
                if (SetValue(ref useDescriptions, value))
                {
                    if (value == false)
                    {
                        Description1 = null;
                        Description2 = null;
                    }
                    RaisePropertyChanged("OtherHeader");
                }
            }
        }

        public string Description1
        {
            // Null when there is no settings element or no Description1 child.
            get => JobSettingsElement?.Element("Description1")?.Value;

            set
            {
                JobSettingsElement.SetSetting("Description1", value);
                RaisePropertyChanged("Description1");
            }
        }

        public string Description2
        {
            get => JobSettingsElement?.Element("Description2")?.Value;

            set
            {
                JobSettingsElement.SetSetting("Description2", value);
                RaisePropertyChanged("Description2");
            }
        }

        //-- Feature library ----------------------------------------------------

        public bool UseAttributesOfBaseCode
        {
            get
            {
                // A missing or empty setting counts as false. The setter writes "True" or "False",
                // which bool.Parse reads back; other stored text makes bool.Parse throw
                // FormatException.
                var setting = JobSettingsElement.GetSetting("UseAttributesOfBaseCode");
                return string.IsNullOrEmpty(setting) ? false : bool.Parse(setting);
            }

            set
            {
                JobSettingsElement.SetSetting("UseAttributesOfBaseCode", value.ToString(CultureInfo.InvariantCulture));
                RaisePropertyChanged("UseAttributesOfBaseCode");
            }
        }

        //-- Job point name range -----------------------------------------------

        public bool ApplyPointNameRange
        {
            // Unlike the two switches above, this one is stored in JobProperties, so each get
            // reads it from the XML.
            get
            {
                var setting = JobPropertiesElement.GetSetting("ApplyJobPointNameRange");
                return string.IsNullOrEmpty(setting) ? false : bool.Parse(setting);
            }

            // There is no change check: each assignment writes the setting and raises
            // notifications. Setting false also clears both bounds.
            set
            {
                JobPropertiesElement.SetSetting("ApplyJobPointNameRange", value.ToString(CultureInfo.InvariantCulture));
                if (value == false)
                {
                    MinimumPointName = null;
                    MaximumPointName = null;
                }
                RaisePropertyChanged("ApplyPointNameRange", "OtherHeader");
            }
        }

        public int? MinimumPointName
        {
            // Empty or missing text gives null. Otherwise the text is parsed with the invariant
            // culture, so "1000" yields 1000 and non-numeric text throws FormatException.
            get
            {
                var xpath = "MinimumJobPointName";
                var setting = JobPropertiesElement.XPathSelectElement(xpath)?.Value;
                return string.IsNullOrEmpty(setting) ? (int?)null : int.Parse(setting, CultureInfo.InvariantCulture);
            }

            // Writes invariant-culture digits, so the getter can parse them back regardless of the
            // user's culture.
            set
            {
                JobPropertiesElement.SetSetting("MinimumJobPointName", value?.ToString(CultureInfo.InvariantCulture));
                RaisePropertyChanged("MinimumPointName");
            }
        }

        public int? MaximumPointName
        {
            get
            {
                var xpath = "MaximumJobPointName";
                var setting = JobPropertiesElement.XPathSelectElement(xpath)?.Value;
                return string.IsNullOrEmpty(setting) ? (int?)null : int.Parse(setting, CultureInfo.InvariantCulture);
            }

            set
            {
                JobPropertiesElement.SetSetting("MaximumJobPointName", value?.ToString(CultureInfo.InvariantCulture));
                RaisePropertyChanged("MaximumPointName");
            }
        }

        //-- Use CSV appender ------------------------------------------------

        public bool EnableCSVAppender
        {
            get => enableCSVAppender;

            set
            {
                // Like UseDescriptions, this flag lives only in its field. Turning it off clears
                // the stored file name, so the next derivation also yields false.
                if (SetValue(ref enableCSVAppender, value))
                {
                    if (value == false)
                    {
                        CSVFileName = null;
                    }

                    RaisePropertyChanged("OtherHeader");
                }
            }
        }

        public string CSVFileName
        {
            // Stored under the MeasuredPointCSVFileName element. Setting it does not change
            // EnableCSVAppender, which is derived only when EnvironmentElement is assigned.
            get => JobSettingsElement?.Element("MeasuredPointCSVFileName")?.Value;

            set
            {
                JobSettingsElement.SetSetting("MeasuredPointCSVFileName", value);
                RaisePropertyChanged("CSVFileName", "OtherHeader");
            }
        }

        #endregion
    }
}
