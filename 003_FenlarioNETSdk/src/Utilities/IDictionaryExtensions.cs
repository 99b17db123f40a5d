/*
 * Dictionary helpers. AddRange writes through the indexer, so a duplicate key overwrites the
 * earlier or existing value instead of throwing. The other two return the given default, or the
 * default result, when the key is missing.
 */
namespace Fenlario.NET.Sdk.Utilities;

public static class IDictionaryExtensions
{
    public static void AddRange<K, V>(this IDictionary<K, V> destination, IEnumerable<KeyValuePair<K, V>> source)
    {
        foreach (var pair in source)
            destination[pair.Key] = pair.Value;
    }

    public static V GetValueOrDefault<K, V>(this IDictionary<K, V> items, K key, V defaultValue) =>
        items.TryGetValue(key, out var value) ? value : defaultValue;

    public static T MapEntryOrDefault<K, V, T>(this IDictionary<K, V> items, K key, Func<V, T> function, T defaultReturn) =>
        items.TryGetValue(key, out var value) ? function(value) : defaultReturn;
}
