/*
 * Grid row for one pipeline joint, with its field values in Fields. An integer indexer lets grid
 * columns bind by position. The indexer setter records edits and rebuilds the change description.
 * It also compares joints by their joined, lower-cased fields and matches a newly identified joint
 * to a blank row in the same place.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Seltevel.Pipelines
{
    public class JointItem : ItemBase
    {
        public JointItem(string[] headers) : base(headers)
        {
        }

        /// <summary>
        /// Column bindings such as "[2]" go through this indexer. An index equal to Fields.Length
        /// reads Position as an extra column, but the setter writes only into Fields.
        /// </summary>
        public string this[int index]
        {
            get
            {
                if (Fields.Length == index)
                {
                    return Position;
                }
                else
                {
                    return Fields[index];
                }
            }
            set
            {
                if (Fields[index] != value)
                {
                    Fields[index] = value;
                    UpdateUTC = DateTime.UtcNow;
                    ChangeDescription = DescribeChanges(LastSavedItem);
                    HasEdits = true;
                    // Raises the index as a property name together with ChangeDescription, so both
                    // the cell and the change text refresh.
                    RaisePropertyChanged(index.ToString(), nameof(ChangeDescription));
                }
            }
        }

        private string position;
        public string Position { get { return position; } set { SetValue(ref position, value, nameof(Position)); } }

        /// <summary>
        /// True when the existing row has no unique ID, this row has one, both share the same
        /// Ordinal, and all other fields except the length field are equal. Spaces and case are
        /// ignored in that comparison. Any exception, such as an index out of range, gives false.
        /// </summary>
        public bool MatchesBlank(JointItem existing, int uniqueIDFieldIndex, int lengthFieldIndex)
        {
            bool match = false;
            try
            {
                if (existing != null
                        && string.IsNullOrEmpty(existing[uniqueIDFieldIndex])
                        && !string.IsNullOrEmpty(Fields[uniqueIDFieldIndex])
                        && existing.Ordinal == this.Ordinal)
                {
                    List<string> thisFields = new List<string>(Fields);
                    List<string> existingFields = new List<string>(existing.Fields);
                    if (-1 != uniqueIDFieldIndex)
                    {
                        thisFields.RemoveAt(uniqueIDFieldIndex);
                        existingFields.RemoveAt(uniqueIDFieldIndex);
                    }
                    if (-1 != lengthFieldIndex)
                    {
                        // The ID field was already removed, so a length field after it has moved
                        // down by one. For example, an ID at 0 and a length at 2 mean removing
                        // index 1.
                        int adjustedLengthFieldIndex = (-1 != uniqueIDFieldIndex && lengthFieldIndex > uniqueIDFieldIndex) ? lengthFieldIndex - 1 : lengthFieldIndex;
                        thisFields.RemoveAt(adjustedLengthFieldIndex);
                        existingFields.RemoveAt(adjustedLengthFieldIndex);
                    }
                    match = string.Join("", thisFields).Replace(" ", "").Equals(string.Join("", existingFields).Replace(" ", ""), StringComparison.InvariantCultureIgnoreCase);
                }
            }
            catch
            {
            }
            return match;
        }

        public override bool Equals(object obj)
        {
            if (obj is JointItem that)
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
        /// Also the basis for Equals and GetHashCode, so two joints are equal when their
        /// space-joined fields match, ignoring case.
        /// </summary>
        public override string ToString()
        {
            return string.Join(" ", this.Fields).ToLowerInvariant();
        }
    }
}
