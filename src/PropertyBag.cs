/*
 * A Dictionary whose indexer never throws on a missing key. Reading one stores default(TValue)
 * under it and returns it, so bag["x"] on an empty PropertyBag<string,int> yields 0 and sets Count
 * to 1.
 */
using System.Collections.Generic;

public class PropertyBag<TKey, TValue> : Dictionary<TKey, TValue>
{
    public new TValue this[TKey key]
    {
        get
        {
            TValue result;

            if (!TryGetValue(key, out result))
            {
                this[key] = result;
            }
            return result;
        }

        set
        {
            if (!ContainsKey(key))
            {
                Add(key, value);
            }
            else
            {
                base[key] = value;
            }
        }
    }
}
