/*
 * Keeps one multicast delegate per name, so listeners can be added to or removed from a name and
 * the combined delegate fetched for invoking. The static constructor rejects a non-delegate T the
 * first time that closed type is used.
 */
using System;
using System.Collections.Generic;

public class NamedDelegateHolder<T> : IClear where T : class {
    Dictionary<string, T> _holder = new Dictionary<string, T>();

    /// <summary>
    /// Runs once per closed type. NamedDelegateHolder&lt;string&gt; fails on first use, with the
    /// InvalidOperationException wrapped in a TypeInitializationException.
    /// </summary>
    static NamedDelegateHolder() {
        // we shure that T is a delegate type
        if (typeof(T).IsSubclassOf(typeof(Delegate)) == false)
            throw new InvalidOperationException(typeof(T).Name + " is not a delegate type");
    }

    public void AddListener(string name, T function) {
        T existingFunction;
        if (_holder.TryGetValue(name, out existingFunction)) {
            if (existingFunction != null) {
                // The new function is placed first in the invocation list, so it runs before
                // listeners added earlier.
                function = (T)(object)Delegate.Combine((Delegate)(object)function, (Delegate)(object)existingFunction);
            }
            _holder[name] = function;
        } else {
            _holder.Add(name, function);
        }
    }

    public bool RemoveListener(string name, T function) {
        T existingFunction;
        if (!_holder.TryGetValue(name, out existingFunction)) {
            return false;
        }
        existingFunction = (T)(object)Delegate.Remove((Delegate)(object)existingFunction, (Delegate)(object)function);
        // Removing the last listener leaves null, so the name is dropped and GetListener returns
        // null for it. The result is true whenever the name existed, even if function was not in
        // its list.
        if (existingFunction == null) {
            _holder.Remove(name);
        } else {
            _holder[name] = existingFunction;
        }
        return true;
    }

    public T GetListener(string name) {
        T function;
        if (!_holder.TryGetValue(name, out function)) {
            return null;
        }
        return function;
    }

    public void Clear() {
        _holder.Clear();
    }

    public void Clear(string name) {
        _holder.Remove(name);
    }
}
