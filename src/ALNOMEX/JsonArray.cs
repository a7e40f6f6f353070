using System.Collections.Generic;

namespace ALNOMEX
{
    /// <summary>
    /// A JSON array of JSON values, in the order added.
    /// </summary>
    public class JsonArray : List<object>
    {
        /// <summary>
        /// Compact JSON text, or laid out by JsonHelper.FormatJsonString when formatted.
        /// </summary>
        public string ToString(bool formatted)
        {
            var text = MiniJSON.Json.Serialize(this);
            return formatted ? JsonHelper.FormatJsonString(text) : text;
        }
    }
}
