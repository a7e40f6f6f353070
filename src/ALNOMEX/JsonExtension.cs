using MiniJSON;
using System.Collections;
using System.Collections.Generic;


namespace ALNOMEX
{
    public static class JsonExtension
    {
        /// <summary>
        /// Serializes the sequence as one JSON array, with elements in enumeration order. formatted
        /// is passed straight to JsonArray.ToString.
        /// </summary>
        public static string ToJson<T>(this IEnumerable<T> arr, bool formatted = false) where T : JsonObject
        {
            JsonArray a = new JsonArray();
            foreach (var a1 in arr)
                a.Add(a1);
            return a.ToString(formatted);
        }
    }

}
