/*
 * Keeps the old dictionary extension names working by forwarding each call to the Utilities
 * library.
 */
using System.Collections.Generic;
using Fenlario.NET.Sdk.Utilities;
using System;

namespace Fenlario.NET.Sdk.ToolsAndHelpers
{
    /// <summary>
    /// This class is obsolete, please use the one in Fenlario.NET.Sdk.Utilities
    /// </summary>
    [Obsolete("The extensions have been moved to the Utilities library, please use that version instead")]
    internal static class IDictionaryExtensions
    {
        public static void AddRange<K, V>(this IDictionary<K, V> dst, IEnumerable<KeyValuePair<K, V>> src)
        {
            // Fully qualified because, inside this class, an unqualified AddRange call would bind
            // to this same method and recurse without end.
            Fenlario.NET.Sdk.Utilities.IDictionaryExtensions.AddRange(dst, src);
        }

        public static V GetWithDefault<K, V>(this IDictionary<K, V> items, K key, V defaultValue)
        {
            return items.GetValueOrDefault(key, defaultValue);
        }

        public static T DoWithDefault<K, V, T>(this IDictionary<K, V> items, K key, Func<V, T> function, T defaultReturn)
        {
            // Passes the key, function and default through unchanged.
            return items.MapEntryOrDefault(key, function, defaultReturn);
        }
    }

}
