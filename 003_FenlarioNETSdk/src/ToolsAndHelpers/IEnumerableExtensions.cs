/*
 * Sequence helpers for key-value pairs, set containment and null filtering, each built on
 * Enumerable.ToDictionary, Except or Select.
 */
namespace Fenlario.NET.Sdk.ToolsAndHelpers
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    internal static class IEnumerableExtensions
    {
        public static Dictionary<V, K> Invert<K, V>(this IEnumerable<KeyValuePair<K, V>> pairs)
        {
            // Swaps keys and values. Duplicate values throw ArgumentException, and a null value
            // throws because it would become a key.
            return pairs.ToDictionary(pair => pair.Value, pair => pair.Key);
        }
        public static IDictionary<K, T> SelectValues<K, V, T>(this IEnumerable<KeyValuePair<K, V>> items, Func<V, T> transform)
        {
            // Keys carry over unchanged, so duplicate keys in the input throw ArgumentException.
            return items.ToDictionary(pair => pair.Key, pair => transform(pair.Value));
        }
        public static Dictionary<K, V> ToDictionary<K, V>(this IEnumerable<KeyValuePair<K, V>> items)
        {
            return items.ToDictionary(pair => pair.Key, pair => pair.Value);
        }
        public static bool ContainsAll<T>(this IEnumerable<T> container, IEnumerable<T> content, IEqualityComparer<T> comparer)
        {
            // True when every element of content is in container. An empty content always gives
            // true, and repeated elements in content count once.
            return !content.Except(container, comparer).Any();
        }
        /// <summary>
        /// using sequence.SelectNotNull(x => x)
        /// </summary>
        public static IEnumerable<TOut> SelectNotNull<TIn, TOut>(this IEnumerable<TIn> source, Func<TIn, TOut> selector)
        {
            // Runs lazily, so the selector runs only on enumeration. Value-type results are never
            // reference-null, so none of them are dropped.
            return source.Select(selector)
                         .Where(e => !(ReferenceEquals(e, null)))
                         .Select(e => e);
        }
    }
}
