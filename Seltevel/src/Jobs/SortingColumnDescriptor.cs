/*
 * Column descriptor carrying a three-state sort direction: null for unsorted, true for ascending,
 * false for descending. Both constructors start the column unsorted. AssignSortOrder steps the
 * state on each call, storing every change through the base SetValue with the property name.
 */
using System;

namespace Seltevel.Jobs
{
    public class SortingColumnDescriptor<T> : PropertyDescriptor<T>
    {
        private bool? isSortingByAscending;

        public SortingColumnDescriptor(string name, Func<T, string> valueSelector = null)
            : base(name, valueSelector, null)
        {
            IsSortingByAscending = null;
        }

        public SortingColumnDescriptor(string name, string attributeName)
            : base(name, attributeName)
        {
            IsSortingByAscending = null;
        }

        public string Identifier { get; set; }

        public bool? IsSortingByAscending
        {
            get { return isSortingByAscending; }
            set { SetValue(ref isSortingByAscending, value, "IsSortingByAscending"); }
        }

        /// <summary>
        /// Calls cycle null to true to false and back to null, so three calls on an unsorted column
        /// leave it unsorted again.
        /// </summary>
        public void AssignSortOrder()
        {
            if (!IsSortingByAscending.HasValue)
            {
                IsSortingByAscending = true;
                return;
            }

            if (IsSortingByAscending.Value)
            {
                IsSortingByAscending = false;
                return;
            }

            IsSortingByAscending = null;
        }
    }
}
