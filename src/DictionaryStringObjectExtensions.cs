/*
 * Reads loosely typed values from a string-to-object map as string, long or int. Each Get method
 * calls its TryGet counterpart and falls back to a default when the key is missing, maps to null,
 * or holds a value that is not IConvertible. Conversions use StringConverter.Invariant as the
 * format provider.
 */
using ALNOMEX;
using System;
using System.Collections.Generic;

public static class DictionaryStringObjectExtensions
{
    public static string GetStringValue(this IDictionary<string, object> map, string key, string defValue = null)
    {
        string result;
        if (map.TryGetStringValue(key, out result)) return result;
        return defValue;
    }

    public static long GetLongValue(this IDictionary<string, object> map, string key, long defValue = 0)
    {
        long result;
        if (map.TryGetLongValue(key, out result)) return result;
        return defValue;
    }

    public static int GetIntValue(this IDictionary<string, object> map, string key, int defValue = 0)
    {
        int result;
        if (map.TryGetIntValue(key, out result)) return result;
        return defValue;
    }

    public static bool TryGetStringValue(this IDictionary<string, object> map, string key, out string value)
    {
        object objectValue;
        // A key that maps to null is treated like a missing key.
        if (map.TryGetValue(key, out objectValue) && objectValue != null)
        {
            if (objectValue is string)
            {
                value = (string)objectValue;
                return true;
            }
            // Numbers, booleans and other IConvertible values are formatted as text, e.g. a boxed
            // int 42 becomes "42".
            var convertable = objectValue as IConvertible;
            if (convertable != null)
            {
                value = convertable.ToString(StringConverter.Invariant);
                return true;
            }
        }
        value = null;
        return false;
    }

    public static bool TryGetLongValue(this IDictionary<string, object> map, string key, out long value)
    {
        object objectValue;
        if (map.TryGetValue(key, out objectValue) && objectValue != null)
        {
            if (objectValue is long)
            {
                value = (long)objectValue;
                return true;
            }
            var convertable = objectValue as IConvertible;
            if (convertable != null)
            {
                // Conversion failures are not caught: a string such as "abc" throws
                // FormatException, and a value too large for long throws OverflowException.
                value = convertable.ToInt64(StringConverter.Invariant);
                return true;
            }
        }
        value = 0;
        return false;
    }

    public static bool TryGetIntValue(this IDictionary<string, object> map, string key, out int value)
    {
        object objectValue;
        if (map.TryGetValue(key, out objectValue) && objectValue != null)
        {
            if (objectValue is int)
            {
                value = (int)objectValue;
                return true;
            }
            // A boxed long is narrowed with checked arithmetic, so 3000000000 throws
            // OverflowException instead of wrapping to a negative int.
            if (objectValue is long)
            {
                value = checked((int)(long)objectValue);
                return true;
            }
            var convertable = objectValue as IConvertible;
            if (convertable != null)
            {
                value = convertable.ToInt32(StringConverter.Invariant);
                return true;
            }
        }
        value = 0;
        return false;
    }
}
