/*
 * Grid row for a joint mapping, such as a weld or bend between the joint behind and the joint
 * ahead. Every named property goes through UpdateField, so each edit stamps the time and refreshes
 * the change description. Fields is built on each read from the eight named values plus either
 * custom weld or custom bend fields. Change tracking compares the first five fields by header,
 * then TimeStamp and Position, then the custom fields by their own header arrays.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Seltevel.Pipelines
{
    public class JointMappingItem : ItemBase
    {
        /// <summary>
        /// Headers for the custom weld and bend values, paired by position with CustomWeldFields
        /// and CustomBendFields when describing changes.
        /// </summary>
        private string[] customWeldFieldHeaders;
        private string[] customBendFieldHeaders;

        public JointMappingItem(string[] headers, string[] customWeldFieldHeaders, string[] customBendFieldHeaders) : base(headers)
        {
            this.customWeldFieldHeaders = customWeldFieldHeaders;
            this.customBendFieldHeaders = customBendFieldHeaders;
        }

        private string mappingID;
        public string MappingID { get { return mappingID; } set { UpdateField(ref mappingID, value, nameof(MappingID)); } }

        private string jointBehind;
        public string JointBehind { get { return jointBehind; } set { UpdateField(ref jointBehind, value, nameof(JointBehind)); } }

        private string jointAhead;
        public string JointAhead { get { return jointAhead; } set { UpdateField(ref jointAhead, value, nameof(JointAhead)); } }

        private string note;
        public string Note { get { return note; } set { UpdateField(ref note, value, nameof(Note)); } }

        private string method;
        /// <summary>
        /// The getter adds " (cut-out)" when bit 0 of Settings is set. The setter strips that
        /// suffix and, if it was there, sets Settings to "1". For example, setting "Weld (cut-out)"
        /// stores "Weld" with Settings "1", and reading gives the suffixed text again.
        /// </summary>
        public string Method { get { return method + (IsCutoutWeld ? " (cut-out)" : string.Empty); } set {
                bool wasCutout = value.Contains("(cut-out)");
                UpdateField(ref method, value.Replace(" (cut-out)", string.Empty), nameof(Method));

                if (wasCutout)
                    Settings = "1";
            } }

        private string settings;
        public string Settings { get { return settings; } set { UpdateField(ref settings, value, nameof(Settings)); } }

        public bool IsCutoutWeld
        {
            get
            {
                // True only when Settings parses as an integer with its lowest bit set: "3" is
                // true, while "2" and non-numeric text are false.
                return int.TryParse(Settings, out var val) && ((val & 1) == 1);
            }
        }

        private string timeStamp;
        public string TimeStamp { get { return timeStamp; } set { UpdateField(ref timeStamp, value, nameof(TimeStamp)); } }

        private string position;
        public string Position { get { return position; } set { UpdateField(ref position, value, nameof(Position)); } }

        public string[] CustomWeldFields { get; set; }

        public string[] CustomBendFields { get; set; }

        public override string[] Fields
        {
            get
            {
                // The order here sets the positions used by headers and by
                // GetChangesInDefaultHeader: 0 MappingID through 4 Method, 5 Settings, 6
                // TimeStamp, 7 Position.
                var list = new List<string>(new[] { MappingID, JointBehind, JointAhead, Note, Method, Settings, TimeStamp, Position });
                // Weld fields take priority, and bend fields are appended only when there are no
                // weld fields.
                if (CustomWeldFields?.Any() ?? false)
                    list.AddRange(CustomWeldFields);
                else if (CustomBendFields?.Any() ?? false)
                    list.AddRange(CustomBendFields);

                return list.ToArray();
            }
            set => base.Fields = value;
        }

        public bool IsWeldMapping
        {
            // Both checks read the Method getter with any cut-out suffix and ignore case.
            get { return !string.IsNullOrEmpty(Method) && Method.ToLowerInvariant().Contains("weld"); }
        }

        public bool IsBendMapping
        {
            get { return !string.IsNullOrEmpty(Method) && Method.ToLowerInvariant().Contains("bend"); }
        }

        /// <summary>
        /// Changes are found only against another mapping item; any other type gives an empty list.
        /// </summary>
        public override IEnumerable<string> GetChanges(ItemBase other)
        {
            var changes = new List<string>();
            if (other is JointMappingItem lastMappingItem)
            {
                changes.AddRange(GetChangesInDefaultHeader(lastMappingItem));
                if (this.TimeStamp != lastMappingItem.TimeStamp)
                {
                    changes.Add($"TimeStamp={lastMappingItem.TimeStamp}");
                }
                if (this.Position != lastMappingItem.Position)
                {
                    changes.Add($"Position={lastMappingItem.Position}");
                }
                changes.AddRange(GetChangesInWeldFields(lastMappingItem));
                changes.AddRange(GetChangesInBendFields(lastMappingItem));
            }
            return changes;
        }

        /// <summary>
        /// Walks the previous item's bend fields by position, so this item's bend values and the
        /// bend headers must be at least that long.
        /// </summary>
        private IEnumerable<string> GetChangesInBendFields(JointMappingItem lastMappingItem)
        {
            List<string> changes = new List<string>();
            if (lastMappingItem.CustomBendFields?.Any() ?? false)
            {
                for (int i = 0; i < lastMappingItem.CustomBendFields.Length; i++)
                {
                    var oldValue = lastMappingItem.CustomBendFields[i];
                    if (this.CustomBendFields[i] != oldValue)
                    {
                        changes.Add($"{customBendFieldHeaders[i]}={oldValue}");
                    }
                }
            }
            return changes;
        }

        /// <summary>
        /// Same positional comparison for weld fields, using the weld headers.
        /// </summary>
        private IEnumerable<string> GetChangesInWeldFields(JointMappingItem lastMappingItem)
        {
            List<string> changes = new List<string>();
            if (lastMappingItem.CustomWeldFields?.Any() ?? false)
            {
                for (int i = 0; i < lastMappingItem.CustomWeldFields.Length; i++)
                {
                    var oldValue = lastMappingItem.CustomWeldFields[i];
                    if (this.CustomWeldFields[i] != oldValue)
                    {
                        changes.Add($"{customWeldFieldHeaders[i]}={oldValue}");
                    }
                }
            }
            return changes;
        }

        /// <summary>
        /// Covers fields 0 to 4. Because Method includes the cut-out suffix, a change in the
        /// cut-out bit of Settings shows up as a Method change.
        /// </summary>
        private IEnumerable<string> GetChangesInDefaultHeader(JointMappingItem lastMappingItem)
        {
            List<string> changes = new List<string>();
            for (int i = 0; i < 5; i++)
            {
                var oldValue = lastMappingItem.Fields[i];
                var newValue = this.Fields[i];
                var field = headers[i];
                if (newValue != oldValue)
                {
                    changes.Add($"{field}={oldValue}");
                }
            }
            return changes;
        }

        public override bool Equals(object obj)
        {
            if (obj is JointMappingItem that)
            {
                return that.ToString().Equals(this.ToString(), StringComparison.InvariantCultureIgnoreCase);
            }
            return false;
        }

        public override int GetHashCode()
        {
            return ToString().GetHashCode();
        }

        /// <summary>
        /// Used by Equals and GetHashCode, so two mappings are equal when all their joined fields
        /// match, ignoring case.
        /// </summary>
        public override string ToString()
        {
            return string.Join(" ", this.Fields).ToLowerInvariant();
        }
    }
}
