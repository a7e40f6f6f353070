using System.Collections;
using System.Collections.Generic;

namespace ALNOMEX
{
    /// <summary>
    /// A JSON object: a string-keyed dictionary of JSON values (strings, numbers, bools, null,
    /// dictionaries and sequences). ToString gives its JSON text.
    /// </summary>
    public class JsonObject : Dictionary<string, object>
    {
        public JsonObject() { }

        /// <summary>
        /// Copies every entry; keys are taken by their ToString.
        /// </summary>
        public JsonObject(IDictionary dict)
        {
            foreach (DictionaryEntry entry in dict)
                base[entry.Key.ToString()] = entry.Value;
        }

        /// <summary>
        /// A missing key reads as null, as in JSON.
        /// </summary>
        public new object this[string key]
        {
            get
            {
                object value;
                TryGetValue(key, out value);
                return value;
            }
            set
            {
                base[key] = value;
            }
        }

        public override string ToString()
        {
            return MiniJSON.Json.Serialize(this);
        }
    }
}
