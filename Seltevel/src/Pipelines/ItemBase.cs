/*
 * Base row model for tally grids, with selection, acceptance, validity and deletion flags. It also
 * tracks edits against a previously saved copy of the same row. Setting LastSavedItem or changing
 * a field through UpdateField rebuilds ChangeDescription, a "header=old value" summary. The saved
 * copy also turns the status brush amber and makes HasDetails true.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Media;
using Fusion;

namespace Seltevel.Pipelines
{
    public class ItemBase : BindingSource
    {        
        /// <summary>
        /// Column names paired by position with Fields when describing changes.
        /// </summary>
        protected string[] headers;
        public ItemBase(string[] headers)
        {
            this.headers = headers;
        }

        private bool isChecked;
        public bool IsChecked { get { return isChecked; } set { SetValue(ref isChecked, value, "IsChecked"); } }

        private bool accepted;
        public bool Accepted { get { return accepted; } set { SetValue(ref accepted, value, "Accepted"); } }

        private bool isValid;
        /// <summary>
        /// HasDetails depends on IsValid, so its change is raised here as well.
        /// </summary>
        public bool IsValid { get { return isValid; } set { SetValue(ref isValid, value, "IsValid"); RaisePropertyChanged(nameof(HasDetails)); } }

        public bool HasEdits { get; set; }

        private string changeDescription;
        public string ChangeDescription { get { return changeDescription; } set { SetValue(ref changeDescription, value, "ChangeDescription"); } }

        private string invalidReason;
        public string InvalidReason { get { return invalidReason; } set { SetValue(ref invalidReason, value, "InvalidReason"); } }

        /// <summary>
        /// True when there is a saved copy to compare against or when the row is invalid.
        /// </summary>
        public bool HasDetails { get { return LastSavedItem != null || !IsValid; } }

        private int ordinal;
        public int Ordinal { get { return ordinal; } set { SetValue(ref ordinal, value, "Ordinal"); } }

        public SolidColorBrush StatusBackgroundBrush
        {
            get
            {
                if (LastSavedItem != null)
                {
                    return new SolidColorBrush(Color.FromRgb(0xFF, 0xBE, 0x00)); //highlight amber
                }
                return Brushes.Transparent;
            }
        }

        public DateTime UpdateUTC { get; set; }

        private bool isDeleted;
        /// <summary>
        /// HasEdits is set only when the value really changes, so setting the same value again
        /// leaves it alone.
        /// </summary>
        public bool IsDeleted { get { return isDeleted; } internal set { if (SetValue(ref isDeleted, value, "IsDeleted")) HasEdits = true; } }

        private bool hasUnknownJoint;
        public bool HasUnknownJoint { get { return hasUnknownJoint; } set { SetValue(ref hasUnknownJoint, value, "HasUnknownJoint"); } }

        public override int GetHashCode()
        {
            return ToString().GetHashCode();
        }

        public virtual string[] Fields { get; set; }

        /// <summary>
        /// Compares fields by position, only up to the shortest of the two field arrays and the
        /// headers, and records each old value. For example, headers [ID, Length] with old [J1, 10]
        /// and new [J1, 12] give "Length=10". A null other gives no changes.
        /// </summary>
        public virtual IEnumerable<string> GetChanges(ItemBase other)
        {
            List<string> changes = new List<string>();
            if (other != null)
            {
                for (int i = 0; i < other.Fields.Length && i < headers.Length && i < this.Fields.Length; i++)
                {
                    var oldValue = other.Fields[i];
                    var newValue = this.Fields[i];
                    var field = headers[i];
                    if (newValue != oldValue)
                    {
                        changes.Add($"{field}={oldValue}");
                    }
                }
            }
            return changes;
        }

        private ItemBase lastSavedItem;
        internal ItemBase LastSavedItem
        {
            get { return lastSavedItem; }
            set
            {
                lastSavedItem = value;
                RaisePropertyChanged(nameof(HasDetails));
                // The description is rebuilt right away against the new saved copy; a null copy
                // gives an empty string.
                ChangeDescription = DescribeChanges(value);
                RaisePropertyChanged("StatusBackgroundBrush");
            }
        }

        /// <summary>
        /// Returns text such as "Last seen &lt;local time&gt; with, Length=10", using the saved
        /// copy's UpdateUTC in the current culture, or an empty string when nothing differs.
        /// </summary>
        internal virtual string DescribeChanges(ItemBase other)
        {
            var changes = GetChanges(other);
            if (changes.Any())
            {
                return $"Last seen {other.UpdateUTC.ToLocalTime().ToString(CultureInfo.CurrentCulture)} with, " + String.Join(", ", changes);
            }
            return string.Empty;
        }

        /// <summary>
        /// Shared setter for tracked fields. Only when SetValue reports a change does it stamp the
        /// time, rebuild the description and mark the row edited, and it returns whether that
        /// happened.
        /// </summary>
        internal bool UpdateField(ref string prop, string incoming, string propertyName)
        {
            if (SetValue(ref prop, incoming, propertyName))
            {
                UpdateUTC = DateTime.UtcNow;
                ChangeDescription = DescribeChanges(LastSavedItem);
                HasEdits = true;
                return true;
            }
            return false;
        }
    }
}
