/*
 * Exposes one process-wide string dictionary as typed key-value settings through static methods.
 * StringConverter converts values of each supported type to and from strings. Reads and writes go
 * through the Vault InfoStorage, which has no prefix and so uses names directly as dictionary
 * keys. Typed getters return the caller's default when a key is absent and parse the stored string
 * otherwise. Store and Restore serialize the whole dictionary between begin and end marker bytes,
 * and DataVaultBinaryStorage calls them to place that block inside a larger save stream.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using UnityEngine;

/// <summary>
/// класс-фасад над данными, которые надо сохранить (анлоки, достижения, уровни персонажей).
/// при этом используется класс DataVaultBinaryStorage, который описывает сохранение+восстановление объекта
/// DataVault - коллекция ключ - значение
/// </summary>
public static class DataVault
{

    #region DataStorage

    /// <summary>
    /// Must stay declared above Vault. Static field initializers run in text order, and a Vault
    /// built over a still-null dictionary would be a writable storage over null, which the
    /// InfoStorage constructor rejects with ArgumentException.
    /// </summary>
    private static readonly Dictionary<string, string> _data = new Dictionary<string, string>();
    /// <summary>
    /// Public, so other code can read and write the same dictionary through this InfoStorage or
    /// create prefixed children of it.
    /// </summary>
    public static readonly InfoStorage Vault = new InfoStorage(_data);

    #endregion

    #region helpers

    /// <summary>
    /// ASCII marker bytes that bracket the serialized dictionary; Restore expects the same sequence
    /// that Store wrote.
    /// </summary>
    private static readonly byte[] beginVault = Encoding.ASCII.GetBytes("<vault>");
    private static readonly byte[] endVault = Encoding.ASCII.GetBytes("</vault>");

    #endregion

    #region interface

    /// <summary>
    /// Names pass through InfoStorage's checks, so a null or empty name throws
    /// ArgumentNullException instead of returning false.
    /// </summary>
    public static bool Contains(string name)
    {
        return Vault.Contains(name);
    }

    public static bool TryGetValue(string name, out string value)
    {
        return Vault.TryGetValue(name, out value);
    }

    /// <summary>
    /// A present key returns true with the parsed number. A missing key sets 0 and returns false,
    /// which lets callers tell a stored 0 from an absent one.
    /// </summary>
    public static bool TryGetValue(string name, out int value)
    {
        string strValue;
        if (TryGetValue(name, out strValue))
        {
            value = StringConverter.ToInt32(strValue);
            return true;
        }
        value = 0;
        return false;
    }

    public static bool TryGetValue(string name, out float value)
    {
        string strValue;
        if (TryGetValue(name, out strValue))
        {
            value = StringConverter.ToFloat(strValue);
            return true;
        }
        value = 0;
        return false;
    }

    public static string GetString(string name, string defaultValue = null)
    {
        string value;
        if (Vault.TryGetValue(name, out value))
        {
            return value;
        }
        return defaultValue;
    }

    public static bool Remove(string name)
    {
        return Vault.Remove(name);
    }

    /// <summary>
    /// A null value removes the key instead of storing null; InfoStorage.SetValue does this.
    /// </summary>
    public static void SetValue(string name, string value)
    {
        Vault.SetValue(name, value);
    }


    //setters
    public static void SetValue(string name, int value)
    {
        SetValue(name, StringConverter.ToString(value));
    }

    //setters
    public static void SetValue(string name, bool value)
    {
        SetValue(name, StringConverter.ToString(value));
    }

    //setters
    public static void SetValue(string name, float value)
    {
        SetValue(name, StringConverter.ToString(value));
    }

    public static void SetValue(string name, double value)
    {
        SetValue(name, StringConverter.ToString(value));
    }

    public static void SetValue(string name, Vector2 value)
    {
        SetValue(name, StringConverter.ToString(value));
    }

    public static void SetValue(string name, Vector3 value)
    {
        SetValue(name, StringConverter.ToString(value));
    }

    public static void SetValue(string name, DateTime value)
    {
        SetValue(name, StringConverter.ToString(value));
    }

    public static void SetValue(string name, TimeSpan value)
    {
        SetValue(name, StringConverter.ToString(value));
    }


    /// <summary>
    /// Writes two keys, name + "_enc" and name + "_con", rather than one; GetEncodedInt32 reads the
    /// same pair.
    /// </summary>
    public static void SetValue(string name, EncodedInt32 value)
    {
        value.Store(name);
    }

    /// <summary>
    /// If neither key exists, the result equals an encoded 0.
    /// </summary>
    public static EncodedInt32 GetEncodedInt32(string name)
    {
        return EncodedInt32.Restore(name);
    }

    //getters
    public static int GetInt32(string name, int defaultValue = 0)
    {
        string value;
        if (TryGetValue(name, out value))
        {
            // The default applies only when the key is missing; text that is present always goes
            // to StringConverter.
            return StringConverter.ToInt32(value);
        }
        return defaultValue;

    }

    public static float GetFloat(string name, float defaultValue = 0.0f)
    {
        string value;
        if (TryGetValue(name, out value))
        {
            return StringConverter.ToFloat(value);
        }
        return defaultValue;
    }

    public static double GetDouble(string name, double defaultValue = 0)
    {
        string value;
        if (TryGetValue(name, out value))
        {
            return StringConverter.ToDouble(value);
        }
        return defaultValue;
    }

    /// <summary>
    /// [Optional] without a default value means callers who omit it get default(Vector2), the zero
    /// vector. The same holds for the Vector3, DateTime and TimeSpan getters.
    /// </summary>
    public static Vector2 GetVector2(string name, [Optional] Vector2 defaultValue)
    {
        string value;
        if (TryGetValue(name, out value))
        {
            return StringConverter.ToVector2(value);
        }
        return defaultValue;
    }

    public static Vector3 GetVector3(string name, [Optional] Vector3 defaultValue)
    {
        string value;
        if (TryGetValue(name, out value))
        {
            return StringConverter.ToVector3(value);
        }
        return defaultValue;
    }

    public static DateTime GetDateTime(string name, [Optional] DateTime defaultValue)
    {
        string value;
        if (TryGetValue(name, out value))
        {
            return StringConverter.ToDateTime(value);
        }
        return defaultValue;
    }

    public static bool GetBoolean(string name, bool defaultValue = false)
    {
        string value;
        if (TryGetValue(name, out value))
        {
            return StringConverter.ToBoolean(value);
        }
        return defaultValue;
    }

    public static TimeSpan GetTimeSpan(string name, [Optional] TimeSpan defaultValue)
    {
        string value;
        if (TryGetValue(name, out value))
        {
            return StringConverter.ToTimeSpan(value);
        }
        return defaultValue;
    }


    /// <summary>
    /// Writes a marker, the dictionary, then a marker; the middle part comes from the Store
    /// extension on the dictionary.
    /// </summary>
    public static void Store(BinaryWriter writer)
    {
        writer.WriteFence(beginVault);
        _data.Store(writer);
        writer.WriteFence(endVault);
    }

    /// <summary>
    /// Reads in the same order as Store, so the reader must be positioned at the start marker.
    /// </summary>
    public static void Restore(BinaryReader reader)
    {
        reader.ReadFence(beginVault);
        _data.Restore(reader);
        reader.ReadFence(endVault);
    }


    /// <summary>
    /// Clears the dictionary directly, without InfoStorage's write checks. EncodedInt32 entries are
    /// cleared too, since they live in the same dictionary.
    /// </summary>
    public static void Clear()
    {
        _data.Clear();
    }

    #endregion


}
