/*
 * Serializes any sequence of JsonObject items as one JSON array string, passing the formatted flag
 * to JsonArray.ToString.
 */
using MiniJSON;
using System.Collections;
using System.Collections.Generic;


namespace ALNOMEX
{
    public static class JsonExtension
    {
        public static string ToJson<T>(this IEnumerable<T> arr, bool formatted = false) where T : JsonObject
        {
            JsonArray array = new JsonArray();
            foreach (var item in arr)
                array.Add(item);
            return array.ToString(formatted);
        }
    }

}
