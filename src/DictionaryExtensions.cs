/*
 * Adds two lookups to any IDictionary: one that falls back to a given value and one that computes
 * and stores a missing value.
 */
using System;
using System.Collections.Generic;

public static class DictionaryExtensions
{
    public static TValue GetValue<TKey, TValue>(this IDictionary<TKey, TValue> dict, TKey key, TValue def)
    {
        TValue value;
        if (dict.TryGetValue(key, out value))
        {
            return value;
        }
        return def;
    }

    /// <summary>
    /// calc runs only on a miss, and its result is stored under key; if calc throws, nothing is
    /// stored. A stored null counts as a hit.
    /// </summary>
    public static TValue GetCachedValue<TKey, TValue>(this IDictionary<TKey, TValue> dict, TKey key, Func<TValue> calc)
    {
        TValue value;
        if (dict.TryGetValue(key, out value))
        {
            return value;
        }
        value = calc();
        dict[key] = value;
        return value;
    }
}
