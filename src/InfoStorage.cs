/*
 * Gives a typed, optionally prefixed view over a string-to-string dictionary. Every name goes
 * through buildNameCheck, which rejects empty names, enforces write permission for changes and
 * prepends the prefix and a dot; a storage with prefix "hero" reads "level" from the key
 * "hero.level". Child storages share the same dictionary with a longer prefix, and a child exists
 * only while its name holds a true boolean in the parent. Values are converted with
 * StringConverter. A null dictionary is allowed only for read-only storages, which then report
 * every key as absent.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;

public sealed class InfoStorage : IInfoStorage
{
    IDictionary<string, string> _data;
    string _prefixName;

    /// <summary>
    /// A writable storage needs a non-null dictionary that is not read-only; a read-only storage
    /// may wrap null or a read-only container.
    /// </summary>
    public InfoStorage(IDictionary<string, string> data, string prefix = null, bool readOnly = false)
    {
        if (data != null)
        {
            if (!readOnly) // ReSharper disable once PossibleNullReferenceException
                if (data.IsReadOnly)
                {
                    throw new ArgumentException("InfoStorage created read write but container is read only.", "readOnly");
                }
        }
        else if (!readOnly)
        {
            throw new ArgumentException("InfoStorage created read write but container is null.", "readOnly");
        }

        _data = data;
        _prefixName = prefix;
        ReadOnly = readOnly;
    }

    public bool ReadOnly { get; private set; }


    /// <summary>
    /// read selects the checks: reads only validate the name, while writes also require a writable
    /// storage and a non-null, writable dictionary. The capacity is prefix plus dot plus name, e.g.
    /// 4 + 1 + 5 for "hero.level".
    /// </summary>
    string buildNameCheck(string name, bool read = true)
    {
        if (String.IsNullOrEmpty(name)) throw new ArgumentNullException("name");

        if (!read)
        {
            if (ReadOnly) throw new InvalidOperationException("InfoStorage is read only.");
            if (_data == null) throw new InvalidOperationException("InfoStorage container is null.");
            if (_data.IsReadOnly) throw new InvalidOperationException("InfoStorage container is read only.");
        }

        if (String.IsNullOrEmpty(_prefixName)) return name;

        var result = new System.Text.StringBuilder(name.Length + _prefixName.Length + 1);
        result.Append(_prefixName);
        result.Append('.');
        result.Append(name);
        return result.ToString();
    }

    public bool TryGetValue(string name, out string value)
    {
        // Because this returns before buildNameCheck, an empty name on a null dictionary gives
        // false instead of throwing.
        if (_data == null)
        {
            value = null;
            return false;
        }

        name = buildNameCheck(name, true);
        return _data.TryGetValue(name, out value);
    }

    public bool Contains(string name)
    {
        if (_data == null)
        {
            return false;
        }

        name = buildNameCheck(name, true);
        return _data.ContainsKey(name);
    }

    public void SetValue(string name, string value)
    {
        // Storing null deletes the key, so a stored value is never null; the removal still
        // requires a writable storage.
        if (value == null)
        {
            Remove(name);
            return;
        }

        name = buildNameCheck(name, false);
        // ReSharper disable once PossibleNullReferenceException
        _data[name] = value;
    }

    public bool Remove(string name)
    {
        // Returns false when the key was absent. The write checks run first, so a read-only
        // storage throws even for a missing key.
        name = buildNameCheck(name, false);
        // ReSharper disable once PossibleNullReferenceException
        return _data.Remove(name);
    }

    public void SetValue(string name, int value)
    {
        SetValue(name, StringConverter.ToString(value));
    }

    public void SetValue(string name, float value)
    {
        SetValue(name, StringConverter.ToString(value));
    }

    public void SetValue(string name, double value)
    {
        SetValue(name, StringConverter.ToString(value));
    }

    public void SetValue(string name, Vector2 value)
    {
        SetValue(name, StringConverter.ToString(value));
    }

    public void SetValue(string name, Vector3 value)
    {
        SetValue(name, StringConverter.ToString(value));
    }

    public void SetValue(string name, DateTime value)
    {
        SetValue(name, StringConverter.ToString(value));
    }

    public void SetValue(string name, TimeSpan value)
    {
        SetValue(name, StringConverter.ToString(value));
    }

    public void SetValue(string name, bool value)
    {
        SetValue(name, StringConverter.ToString(value));
    }

    public void SetValue(string name, Guid value)
    {
        SetValue(name, StringConverter.ToString(value));
    }

    public Guid GetGuid(string name, Guid defaultValue = new Guid())
    {
        if (TryGetValue(name, out var value))
        {
            return StringConverter.ToGuid(value);
        }
        return defaultValue;
    }

    public string GetString(string name, string defaultValue = null)
    {
        if (TryGetValue(name, out var value))
        {
            return value;
        }
        return defaultValue;
    }

    public int GetInt32(string name, int defaultValue = 0)
    {
        // Text that is present always goes to StringConverter; the default covers only a missing
        // key.
        if (TryGetValue(name, out var value))
        {
            return StringConverter.ToInt32(value);
        }
        return defaultValue;
    }

    public float GetFloat(string name, float defaultValue = 0.0f)
    {
        if (TryGetValue(name, out var value))
        {
            return StringConverter.ToFloat(value);
        }
        return defaultValue;
    }

    public double GetDouble(string name, double defaultValue = 0)
    {
        if (TryGetValue(name, out var value))
        {
            return StringConverter.ToDouble(value);
        }
        return defaultValue;
    }

    public Vector2 GetVector2(string name, [Optional] Vector2 defaultValue)
    {
        if (TryGetValue(name, out var value))
        {
            return StringConverter.ToVector2(value);
        }
        return defaultValue;
    }

    public Vector3 GetVector3(string name, [Optional] Vector3 defaultValue)
    {
        if (TryGetValue(name, out var value))
        {
            return StringConverter.ToVector3(value);
        }
        return defaultValue;
    }

    public DateTime GetDateTime(string name, [Optional] DateTime defaultValue)
    {
        if (TryGetValue(name, out var value))
        {
            return StringConverter.ToDateTime(value);
        }
        return defaultValue;
    }

    public TimeSpan GetTimeSpan(string name, [Optional] TimeSpan defaultValue)
    {
        if (TryGetValue(name, out var value))
        {
            return StringConverter.ToTimeSpan(value);
        }
        return defaultValue;
    }

    public bool GetBoolean(string name, bool defaultValue = false)
    {
        if (TryGetValue(name, out var value))
        {
            return StringConverter.ToBoolean(value);
        }
        return defaultValue;
    }

    /// <summary>
    /// Returns null unless the flag entry under name reads as true. The child's prefix is this
    /// storage's full key for name, so nesting "hero" and then "skin" gives keys like
    /// "hero.skin.color". readOnly is passed as buildNameCheck's read flag, so asking for a
    /// writable child runs the write checks, and a read-only parent throws
    /// InvalidOperationException.
    /// </summary>
    public IInfoStorage GetChild(string name, bool readOnly = true)
    {
        var ok = GetBoolean(name);
        if (!ok) return null;
        return new InfoStorage(_data, buildNameCheck(name, readOnly), readOnly);
    }

    /// <summary>
    /// Called only after GetChild returned null. It therefore throws when name holds any value
    /// other than true; otherwise it writes the true flag and returns a writable view.
    /// </summary>
    IInfoStorage createChild(string name)
    {
        if (Contains(name)) throw new InvalidOperationException("Child '" + name + "' already exists.");
        SetValue(name, true);
        return new InfoStorage(_data, buildNameCheck(name, false));
    }

    /// <summary>
    /// Reuses an existing child when its flag is true and creates one otherwise. Both paths return
    /// a writable view, so the parent must be writable.
    /// </summary>
    public IInfoStorage CreateChild(string name)
    {
        var result = GetChild(name, false);
        if (result == null)
        {
            result = createChild(name);
        }
        return result;
    }

    /// <summary>
    /// Without a prefix, every key in the dictionary is returned, including the keys of all
    /// children. With a prefix, only keys under "prefix." are returned, with that part removed;
    /// e.g. "hero.skin.color" comes back as "skin.color", and the child's own flag key "hero" is
    /// not included.
    /// </summary>
    public IEnumerable<string> GetKeys()
    {
        if (_data == null) yield break;
        if (String.IsNullOrEmpty(_prefixName))
        {
            foreach (var key in _data.Keys)
            {
                yield return key;
            }
            yield break;
        }

        // The trailing dot keeps prefix "hero" from matching unrelated keys such as
        // "heroes.count".
        var prefix = _prefixName + '.';
        foreach (var key in _data.Keys)
        {
            if (key.StartsWith(prefix))
            {
                yield return key.Substring(prefix.Length, key.Length - prefix.Length);
            }
        }
    }
}
