/*
 * Defines the string keys for analytics events, groups and properties, and three Analytics
 * subclasses that fill the property dictionary. DiagnosticlogInfo stores one key and value, chosen
 * by the caller, under the trace-log group. ProjectInfo uses the project group and has write-only
 * setters that add or replace fixed keys. JobInfo takes its group from the caller and pre-seeds
 * the load-time key. Values go into the dictionary as JToken through Newtonsoft's implicit
 * conversions, so a string or double is stored directly.
 */
using TDCAFAnalytics;
using TDCAFAnalytics.Interface;
using Newtonsoft.Json.Linq;

namespace Seltevel.Common.Analytics
{
    /// <summary>
    /// The string values, not the constant names, are what end up in the Event; several event
    /// values contain spaces and mixed case, so they must be matched exactly.
    /// </summary>
    public class Constants
    {
        public const string EVENT_SYSTEM_ENV_INFO = "SYSTEM_ENV_INFO";
        public const string EVENT_ERROR_LOG = "ERROR_LOG";
        public const string EVENT_WARN_LOG = "WARN_LOG";
        public const string EVENT_CREATE = "CREATE";
        public const string EVENT_USER_INFO = "USER_INFO";
        public const string EVENT_OPEN = "OPEN";
        public const string EVENT_ACTION = "ACTION";
        public const string EVENT_LOAD = "LOAD";
        public const string EVENT_SENT_FROM_TBC = "Sent from TBC";
        public const string EVENT_REPORTS = "Reports";
        public const string EVENT_REWORK = "Rework";
        public const string EVENT_IMPORT_TBC = "Imported to TBC";
        public const string EVENT_JOB_STATUS = "Job status changed";
        public const string EVENT_DOWNLOAD_ALL_JOBS = "Download all jobs";
        public const string EVENT_DOWNLOAD_JOB = "Job Download";
        public const string EVENT_FROM_EXISTING_JOB = "Created from existing job";
        //Project load properties
        public const string EVENT_EXCEED_FILE_ATTRIBUTE = "Attribute Limit Excceded";
        
      
        // groups
        public const string GROUP_DEVICE_INFO = "DEVICE_INFO";
        public const string GROUP_TRACE_LOGS = "TRACE_LOGS";
        public const string GROUP_PROJECT = "PROJECT";
        public const string GROUP_JOB = "JOB";
        public const string GROUP_TBC = "TBC";
        public const string GROUP_USER_DETAILS = "USER_DETAILS";
        public const string GROUP_PIPELINES = "PIPELINES";


        // properties
        public const string PROPERTIES_WARNING = "warnings";
        public const string PROPERTIES_ERROR = "errors";
        public const string PROPERTIES_TIME = "time generated(ms)";
        public const string PROPERTIES_REGIONALPOD = "regional pod";
        public const string PROPERTIES_COUNTRY = "country";
        public const string PROPRTIES_CITY = "city";
        public const string PROPERTIES_INTERNALUSER = "internal user";
        //project load properties        
        public const string PROPERTIES_ATTRIBUTENAME = "attribute name";
    }

    // Аналитика за логове за проект

    class DiagnosticlogInfo : Analytics
    {
        /// <summary>
        /// Adds a single entry keyed by proptext; the dictionary is new at this point, so Add
        /// cannot meet a duplicate, but a null proptext makes Dictionary.Add throw
        /// ArgumentNullException.
        /// </summary>
        public DiagnosticlogInfo(string eventname, string proptext, string value) : base(eventname, Constants.GROUP_TRACE_LOGS)
        {
            this.AdditionalProperties.Add(proptext, value);
        }
    }
    // Аналитика за данни за проект. Например: време за зареждане; географско местоположение . .
    class ProjectInfo : Analytics
    {
        public ProjectInfo(string eventname) : base(eventname, Constants.GROUP_PROJECT)
        {
        }

        /// <summary>
        /// Write-only, so the value cannot be read back through this property. Setting it twice,
        /// say 120.5 then 98, leaves only 98 under the time key, because the second call takes the
        /// else branch and overwrites.
        /// </summary>
        public double LoadTime{ set 
            {
                if (!this.AdditionalProperties.ContainsKey(Constants.PROPERTIES_TIME))
                {
                    this.AdditionalProperties.Add(Constants.PROPERTIES_TIME, value);
                }
                else
                {
                    this.AdditionalProperties[Constants.PROPERTIES_TIME] = value;
                }
                     
            }
        }

        public string RegionalPod
        {
            set
            {
                if (!this.AdditionalProperties.ContainsKey(Constants.PROPERTIES_REGIONALPOD))
                {
                    this.AdditionalProperties.Add(Constants.PROPERTIES_REGIONALPOD, value);
                }
                else
                {
                    this.AdditionalProperties[Constants.PROPERTIES_REGIONALPOD] = value;
                }

            }
        }

        public string AttributeName
        {
            set
            {
                if (!this.AdditionalProperties.ContainsKey(Constants.PROPERTIES_ATTRIBUTENAME))
                {
                    this.AdditionalProperties.Add(Constants.PROPERTIES_ATTRIBUTENAME, value);
                }
                else
                {
                    this.AdditionalProperties[Constants.PROPERTIES_ATTRIBUTENAME] = value;
                }

            }
        }

    }

    //Аналитика за данни за работа(job). Например: време за зареждане;  .
    class JobInfo: Analytics
    {
        /// <summary>
        /// Pre-seeds the time key with an empty string so the event always carries it; if LoadTime
        /// is never set, the value sent is that empty string rather than a number.
        /// </summary>
        public JobInfo(string eventname,string groupname) : base(eventname, groupname)
        {
            this.AdditionalProperties.Add(Constants.PROPERTIES_TIME, string.Empty);
        }

        public double LoadTime
        {
            set
            {
                // The key already exists from the constructor, so the indexer simply overwrites it
                // and no ContainsKey check is needed.
                this.AdditionalProperties[Constants.PROPERTIES_TIME] = value;
            }
        }        
    }
}
