using System;
using System.Text;
using System.Collections.Generic;
using UnityEngine;
using System.Globalization;
using System.Xml;

/// <summary>
/// String converter of the data.
/// </summary>
public static class StringConverter {
    /// <summary>
    /// The invariant culture shortcut.
    /// </summary>
    public static readonly System.Globalization.CultureInfo Invariant = System.Globalization.CultureInfo.InvariantCulture;

    /// <summary>
    /// Turns the specified data into string.
    /// </summary>
    /// <returns>The string.</returns>
    /// <param name="value">Value.</param>
    public static string ToString(object value) {
        if (value == null) {
            throw new ArgumentNullException("value");
        }
        if (value is string) {
            return (string)value;
        }
        if (value is bool) {
            return ToString((bool)value);
        }
        if (value is int) {
            return ToString((int)value);
        }
        if (value is float) {
            return ToString((float)value);
        }
        if (value is double) {
            return ToString((double)value);
        }
        if (value is Vector2) {
            return ToString((Vector2)value);
        }
        if (value is Vector3) {
            return ToString((Vector3)value);
        }
        if (value is TimeSpan) {
            return ToString((TimeSpan)value);
        }
        if (value is DateTime) {
            return ToString((DateTime)value);
        }
        if (value is Guid) {
            return ToString((Guid)value);
        }
        if (value is byte) {
            return ToString((int)(byte)value);
        }
        if (value is short) {
            return ToString((int)(short)value);
        }

        throw new ArgumentException("Bad value type: " + value.GetType(), "value");
    }

    /// <summary>
    /// Represents the float in string format.
    /// </summary>
    /// <returns>The string.</returns>
    /// <param name="value">Value.</param>
    public static string ToString(float value) {
        return value.ToString(Invariant);
    }

    /// <summary>
    /// Represents the integer in string format.
    /// </summary>
    /// <returns>The string.</returns>
    /// <param name="value">Value.</param>
    public static string ToString(int value) {
        return value.ToString(Invariant);
    }

    public static string ToString(double value) {
        return value.ToString(Invariant);
    }

    public static string ToString(DateTime value) {
        return value.ToString("s", Invariant);
    }

    public static DateTime ToDateTime(string value) {
        return DateTime.ParseExact(value, "s", Invariant);
    }

    public static string ToString(TimeSpan value) {
        return XmlConvert.ToString(value);
    }

    /// <summary>
    /// Represents the boolean value in string format.
    /// </summary>
    /// <returns>The string.</returns>
    /// <param name="value">Value.</param>
    public static string ToString(bool value) {
        return value.ToString(Invariant);
    }

    public static bool ToBoolean(string value) {
        return bool.Parse(value);
    }

    public static string ToString(Guid guid) {
        return XmlConvert.ToString(guid);
    }

    public static Guid ToGuid(string value) {
        return XmlConvert.ToGuid(value);
    }

    public static TimeSpan ToTimeSpan(string value) {
        return XmlConvert.ToTimeSpan(value);
    }

    public static float ToFloat(string value) {
        return float.Parse(value, Invariant);
    }

    public static double ToDouble(string value) {
        return double.Parse(value, Invariant);
    }

    public static int ToInt32(string value) {
        return int.Parse(value, Invariant);
    }

    /// <summary>
    /// Parses string as float and returns true if value is valid.
    /// </summary>
    /// <returns><c>true</c> if is a valid string representing a float; otherwise, <c>false</c>.</returns>
    /// <param name="value">String value.</param>
    public static bool IsFloat(string value) {
        float val;
        return float.TryParse(value, NumberStyles.Float, Invariant, out val);
    }

    /// <summary>
    /// Parses integer as string or returns default value if string is invalid.
    /// </summary>
    /// <returns>The integer or default value;.</returns>
    /// <param name="value">String value.</param>
    /// <param name="defaultValue">Default value.</param>
    public static int TryToInt32(string value, int defaultValue) {
        int val;
        if (!string.IsNullOrEmpty(value) && int.TryParse(value, NumberStyles.Integer, Invariant, out val)) {
            return val;
        }
        return defaultValue;
    }

    /// <summary>
    /// Parses boolean as string or returns default value if string is unrecognized.
    /// </summary>
    /// <returns>The boolean or default value;.</returns>
    /// <param name="value">String value.</param>
    /// <param name="defaultValue">Default value.</param>
    public static bool TryToBoolean(string value, bool defaultValue) {
        bool val;
        if (!string.IsNullOrEmpty(value) && bool.TryParse(value, out val)) {
            return val;
        }
        return defaultValue;
    }

    /// <summary>
    /// Converts the enumerated value to string.
    /// </summary>
    /// <returns>The string representation of enumerated data.</returns>
    /// <param name="value">Value.</param>
    /// <typeparam name="T">The enumerated type.</typeparam>
    public static string EnumToString<T>(T value) where T : struct, IFormattable, IComparable {
        if (!typeof(T).IsEnum) {
            throw new ArgumentException("T must be an enumerated type.");
        }
        return value.ToString("F", Invariant);
    }

    /// <summary>
    /// Converts the string to the enumerated value.
    /// </summary>
    /// <returns>The enumerated value from its string representation.</returns>
    /// <param name="value">Value.</param>
    /// <typeparam name="T">The enumerated type.</typeparam>
    public static T ToEnum<T>(string value) where T : struct, IFormattable, IComparable {
        if (!typeof(T).IsEnum) {
            throw new ArgumentException("T must be an enumerated type.");
        }
        return (T)Enum.Parse(typeof(T), value, true);
    }

    /// <summary>
    /// Tries to convert the string to the enumerated value.
    /// </summary>
    /// <returns>The enumerated value or the default value if parsing is failed..</returns>
    /// <param name="value">Value.</param>
    /// <typeparam name="T">The enumerated type.</typeparam>
    public static T TryToEnum<T>(string value, T defaultValue) where T : struct, IFormattable, IComparable {
        if (!typeof(T).IsEnum) {
            throw new ArgumentException("T must be an enumerated type.");
        }
        if (string.IsNullOrEmpty(value)) {
            return defaultValue;
        }
        try {
            return (T)Enum.Parse(typeof(T), value, true);
        } catch (ArgumentException) {
        }
        return defaultValue;
    }

    /// <summary>
    /// Converts the array to the comma-separated string.
    /// </summary>
    /// <returns>The comma-separated string.</returns>
    /// <param name="arr">The array.</param>
    /// <param name="separator">The separator.</param>
    /// <param name="converter">The array element to string converter.</param>
    /// <param name="nullValue">The representation of null value.</param>
    /// <typeparam name="T">The type of array.</typeparam>
    public static string ToCSV<T>(IEnumerable<T> arr, string separator = ",", Converter<T, string> converter = null, string nullValue = "null") {
        StringBuilder res = new StringBuilder();

        foreach (T entry in arr) {
            // convert each entry in the array to a string representation
            string item = converter == null ? (entry == null ? nullValue : entry.ToString()) : converter(entry);

            // append separator and add to result
            if (res.Length > 0) res.Append(separator);
            res.Append(item);
        }

        return res.ToString();
    }

    public static string ToString(Vector2 value) {
        StringBuilder sb = new StringBuilder();
        sb.Append(ToString(value.x));
        sb.Append(",");
        sb.Append(ToString(value.y));
        return sb.ToString();
    }

    public static string ToString(Vector3 value) {
        StringBuilder sb = new StringBuilder();
        sb.Append(ToString(value.x));
        sb.Append(",");
        sb.Append(ToString(value.y));
        sb.Append(",");
        sb.Append(ToString(value.z));
        return sb.ToString();
    }

    public static Vector2 ToVector2(string value) {
        string[] v = value.Split(','); 
        if(v.Length != 2) {
            throw new ArgumentException("Bad Vector2 representation.", "value");
        }
        return new Vector2(ToFloat(v[0].Trim()),ToFloat(v[1].Trim()));
    }

    public static Vector3 ToVector3(string value) {
        string[] v = value.Split(',');
        if(v.Length!=3) {
            throw new ArgumentException("Bad Vector3 representation.", "value");
        }
        return new Vector3(ToFloat(v[0].Trim()),ToFloat(v[1].Trim()),ToFloat(v[2].Trim()));
    }

    public static DateTime ServerDateFromString(string value) {
        return DateTime.Parse(value);
    }

    public static string ServerDateToString(DateTime date) {
        return date.ToString("o", System.Globalization.NumberFormatInfo.InvariantInfo);
    }
}
