/*
 * Small extension helpers for iterating sequences, dictionaries and pairs, picking the item with
 * the largest key, adding ranges, inserting at a position, dictionary lookups with a default or
 * with creation, and string parsing with fallbacks.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Fusion
{
    /// <summary>
    /// Helpers on collections and setting values.
    /// </summary>
    public static class Extensions
    {
        public static void ForEach<T>(this IEnumerable<T> items, Action<T> action)
        {
            foreach (var item in items)
            {
                action(item);
            }
        }

        public static void ForEach<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, Action<TKey, TValue> action)
        {
            foreach (var pair in dictionary)
            {
                action(pair.Key, pair.Value);
            }
        }

        public static void ForEach<T1, T2>(this IEnumerable<Tuple<T1, T2>> tuples, Action<T1, T2> action)
        {
            foreach (var tuple in tuples)
            {
                action(tuple.Item1, tuple.Item2);
            }
        }

        /// <summary>
        /// Gets the item with the greatest key; the first of them when several share it.
        /// </summary>
        public static T MaxBy<T, TKey>(this IEnumerable<T> items, Func<T, TKey> key) where TKey : IComparable<TKey>
        {
            // With no seed, an empty sequence throws InvalidOperationException; only a strictly
            // greater key replaces the best so far, so for keys 3, 7, 7 the first 7 wins.
            return items.Aggregate((best, item) => key(item).CompareTo(key(best)) > 0 ? item : best);
        }

        public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> items)
        {
            // ToList snapshots the items first, so adding a collection to itself doubles it
            // instead of failing on a modified enumeration.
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
            // IndexOf gives -1 when the item is absent, which becomes Count and appends.
            list.Insert(index < 0 ? list.Count : index, item);
        }

        public static TValue GetValueOrDefault<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key)
        {
            return dictionary.TryGetValue(key, out var value) ? value : default(TValue);
        }

        public static TValue GetOrAdd<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, Func<TKey, TValue> create)
        {
            // create runs only on a miss, and its result is stored for later calls.
            if (!dictionary.TryGetValue(key, out var value))
            {
                value = create(key);
                dictionary.Add(key, value);
            }
            return value;
        }

        /// <summary>
        /// Removes the first characters of the text.
        /// </summary>
        public static string TrimStart(this string text, int count)
        {
            // Counts past the end are clipped to the length, so "abc".TrimStart(5) gives an empty
            // string; a negative count makes Substring throw.
            return text.Substring(Math.Min(count, text.Length));
        }

        public static bool ParseAsBoolean(this string text, bool defaultValue)
        {
            return text.ParseAsBoolean() ?? defaultValue;
        }

        public static bool? ParseAsBoolean(this string text)
        {
            // bool.TryParse accepts "true" or "false" in any letter case; null or any other text
            // gives null.
            return bool.TryParse(text, out var value) ? value : (bool?)null;
        }

        public static T ParseAsEnum<T>(this string text, T defaultValue) where T : struct
        {
            // Enum.TryParse is case-sensitive in this form and also accepts numeric text, even a
            // number that has no named member.
            return Enum.TryParse(text, out T value) ? value : defaultValue;
        }

        public static int ParseAsInt32(this string text)
        {
            // Invariant culture keeps parsing independent of the user's settings; unreadable text
            // throws FormatException.
            return int.Parse(text, CultureInfo.InvariantCulture);
        }
    }
}
