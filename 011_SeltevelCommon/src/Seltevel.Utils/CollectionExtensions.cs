namespace Seltevel.Utils
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public static class CollectionExtensions
    {
        /// <summary>
        /// Gets the item with the greatest key; the first of them when several share it.
        /// </summary>
        public static T MaxBy<T, TKey>(this IEnumerable<T> items, Func<T, TKey> key) where TKey : IComparable<TKey>
        {
            return items.Aggregate((best, item) => key(item).CompareTo(key(best)) > 0 ? item : best);
        }

        public static bool TryAdd<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, TValue value)
        {
            if (dictionary.ContainsKey(key))
            {
                return false;
            }

            dictionary.Add(key, value);
            return true;
        }

        public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> items)
        {
            foreach (var item in items.ToList())
            {
                collection.Add(item);
            }
        }

        /// <summary>
        /// Inserts the item before another; at the end when the other is not in the list.
        /// </summary>
        public static void InsertBefore<T>(this IList<T> list, T item, T before)
        {
            var index = list.IndexOf(before);
            list.Insert(index < 0 ? list.Count : index, item);
        }
    }
}
