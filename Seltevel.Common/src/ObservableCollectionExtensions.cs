namespace Seltevel.Common
{
    using System;
    using System.Collections.ObjectModel;
    using System.Linq;

    public static class ObservableCollectionExtensions
    {
        /// <summary>
        /// Sorts the items in place, moving them so that bound lists follow.
        /// </summary>
        public static void Sort<T>(this ObservableCollection<T> collection, Comparison<T> comparison)
        {
            var sorted = collection.ToList();
            sorted.Sort(comparison);
            for (var index = 0; index < sorted.Count; index++)
            {
                var current = collection.IndexOf(sorted[index]);
                if (current != index)
                {
                    collection.Move(current, index);
                }
            }
        }

        /// <summary>
        /// Puts the item where it sorts among the others, adding it when it is not there yet.
        /// </summary>
        public static void AddOrUpdatePosition<T>(this ObservableCollection<T> collection, T item, Comparison<T> comparison)
        {
            collection.Remove(item);
            var index = 0;
            while (index < collection.Count && comparison(collection[index], item) <= 0)
            {
                index++;
            }
            collection.Insert(index, item);
        }
    }
}
