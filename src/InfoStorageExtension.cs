using System;
using System.Collections.Generic;
using NorleTia.Collections;
using UnityEngine;

/// <summary>
/// Helpers for key-value storage. The SetNotDefaultValue forms skip default values, so a reader
/// must fall back to the same default.
/// </summary>
public static class InfoStorageExtension {
    #region SetNotDefaultValue
    /// <summary>
    /// See IInfoStorage.SetValue(string, string) for details.
    /// This method just does not set value to the name if value is null.
    /// </summary>
    public static void SetNotDefaultValue(this IInfoStorage storage, string name, string value) {
        if (value != null)
            storage.SetValue(name, value);
    }
    /// <summary>
    /// See IInfoStorage.SetValue(string, int) for details.
    /// This method just does not set value to the name if value is 0.
    /// </summary>
    public static void SetNotDefaultValue(this IInfoStorage storage, string name, int value) {
        if (value != default(int))
            storage.SetValue(name, value);
    }
    /// <summary>
    /// See IInfoStorage.SetValue(string, float) for details.
    /// This method just does not set value to the name if value is 0.0f.
    /// </summary>
    public static void SetNotDefaultValue(this IInfoStorage storage, string name, float value) {
        if (value != default(float))
            storage.SetValue(name, value);
    }

    /// <summary>
    /// See IInfoStorage.SetValue(string, double) for details.
    /// This method just does not set value to the name if value is 0.0.
    /// </summary>
    public static void SetNotDefaultValue(this IInfoStorage storage, string name, double value) {
        if (value != default(double))
            storage.SetValue(name, value);
    }

    /// <summary>
    /// See IInfoStorage.SetValue(string, DateTime) for details.
    /// This method just does not set value to the name if value is DateTime default value.
    /// </summary>
    public static void SetNotDefaultValue(this IInfoStorage storage, string name, DateTime value) {
        if (default(DateTime) != value)
            storage.SetValue(name, value);
    }

    /// <summary>
    /// See IInfoStorage.SetValue(string, bool) for details.
    /// This method does not set value to the name if value is false. Use ClearValue
    /// to actually clear the value. Use to to make storing default (false) values efficient.
    /// In case you need to store both true and false values use SetValue directly.
    /// </summary>
    public static void SetNotDefaultValue(this IInfoStorage storage, string name, bool value) {
        if (value)
            storage.SetValue(name, value);
    }

    /// <summary>
    /// See IInfoStorage.SetValue(string, long) for details.
    /// This method just does not set value to the name if value is 0.
    /// </summary>
    public static void SetNotDefaultValue(this IInfoStorage storage, string name, long value) {
        // Stored as its invariant digits, so every long keeps its exact value.
        if (value != default(long))
            storage.SetValue(name, value.ToString(System.Globalization.CultureInfo.InvariantCulture));
    }

    /// <summary>
    /// See IInfoStorage.SetValue(string, Guid) for details.
    /// This method just does not set value to the name if value is Guid default value.
    /// </summary>
    public static void SetNotDefaultValue(this IInfoStorage storage, string name, Guid value) {
        if (default(Guid) != value)
            storage.SetValue(name, value);
    }
    #endregion

    #region Store/Restore
    /// <summary>
    /// Writes "Count" and then children named "0", "1" and so on. An empty or null collection
    /// leaves Count unset, which reads back as 0.
    /// </summary>
    public static void Store<T>(this ICollection<T> data, string name, IInfoStorage storage) where T : IInfo {
        var ist = storage.CreateChild(name);
        ist.SetNotDefaultValue("Count", data != null ? data.Count : 0);
        if (data == null)
            return;
        var i = 0;
        foreach (var item in data) {
            item.Store(ist.CreateChild(i.ToString()));
            ++i;
        }
    }

    /// <summary>
    /// Appends to the collection without clearing it first. Items come back in stored order, and
    /// the factory makes each one.
    /// </summary>
    public static void Restore<T>(this ICollection<T> collection, string name, IInfoStorage storage, Func<T> factory) where T : IInfo {
        var ist = storage.GetChild(name, true);
        if (ist == null)
            return;
        var count = ist.GetInt32("Count", 0);
        for (var i = 0; i != count; i++) {
            // Relies on GetChild returning a usable child for every index below Count.
            var c = ist.GetChild(i.ToString(), true);
            var item = factory();
            item.Restore(c);
            collection.Add(item);
        }
    }

    public static void Restore<T>(this ICollection<T> collection, string name, IInfoStorage storage) where T : IInfo, new() {
        var ist = storage.GetChild(name, true);
        if (ist == null)
            return;
        var count = ist.GetInt32("Count", 0);
        for (var i = 0; i != count; i++) {
            var c = ist.GetChild(i.ToString(), true);
            var item = new T();
            item.Restore(c);
            collection.Add(item);
        }
    }

    public static void Store(this IDictionary<string, string> dictionary, string name, IInfoStorage storage) {
        var ds = storage.CreateChild(name);
        foreach (var item in dictionary) {
            ds.SetValue(item.Key, item.Value);
        }
    }

    /// <summary>
    /// Clears the dictionary first, so a missing child leaves it empty.
    /// </summary>
    public static void Restore(this IDictionary<string, string> dictionary, string name, IInfoStorage storage) {
        dictionary.Clear();
        var ds = storage.GetChild(name, true);
        if (ds == null)
            return;
        foreach (var id in ds.GetKeys()) {
            string v;
            if (ds.TryGetValue(id, out v))
                dictionary.Add(id, v);
        }
    }
    #endregion
}
