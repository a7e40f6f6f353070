// Replacement of the outside SimpleJSON library: JSON text to a tree of nodes and back, with the
// members that src/JsonUtils.cs and the VK plugin files call.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace SimpleJSON
{
    /// <summary>
    /// Any JSON value. A key or index that is not there reads as a JSONLazyCreator, which compares
    /// equal to null, so lookups can be chained without checks.
    /// </summary>
    public abstract class JSONNode
    {
        public virtual JSONNode this[string key]
        {
            get { return new JSONLazyCreator(); }
            set { throw new NotSupportedException("[SimpleJSON] not an object"); }
        }

        public virtual JSONNode this[int index]
        {
            get { return new JSONLazyCreator(); }
        }

        public virtual int Count
        {
            get { return 0; }
        }

        /// <summary>
        /// The text of a string or number, "true", "false", null for JSON null, "" for the rest.
        /// </summary>
        public virtual string Value
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// 0 when Value is no whole number (or false for AsBool).
        /// </summary>
        public int AsInt
        {
            get { int v; int.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out v); return v; }
        }

        public float AsFloat
        {
            get { float v; float.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out v); return v; }
        }

        public bool AsBool
        {
            get { bool v; bool.TryParse(Value, out v); return v; }
        }

        public JSONArray AsArray
        {
            get { return this as JSONArray; }
        }

        public JSONClass AsObject
        {
            get { return this as JSONClass; }
        }

        /// <summary>
        /// Compact JSON text.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            Write(sb, null);
            return sb.ToString();
        }

        /// <summary>
        /// Appends the JSON text one item a line, nested items indented by a tab more than indent.
        /// </summary>
        public void ToFormattedString(StringBuilder sb, string indent)
        {
            Write(sb, indent);
        }

        /// <summary>
        /// A null indent writes compact text.
        /// </summary>
        internal abstract void Write(StringBuilder sb, string indent);

        /// <summary>
        /// Writes the items of an object, or of an array (held with null keys), between brackets.
        /// </summary>
        internal static void WriteItems(StringBuilder sb, string indent, string brackets, ICollection<KeyValuePair<string, JSONNode>> items)
        {
            string inner = indent == null ? null : indent + "\t";
            sb.Append(brackets[0]);
            int n = 0;
            foreach (KeyValuePair<string, JSONNode> item in items)
            {
                if (n++ > 0) sb.Append(',');
                if (inner != null) sb.AppendLine().Append(inner);
                if (item.Key != null)
                {
                    JSONData.Quote(sb, item.Key);
                    sb.Append(inner == null ? ":" : ": ");
                }
                item.Value.Write(sb, inner);
            }
            if (n > 0 && indent != null) sb.AppendLine().Append(indent);
            sb.Append(brackets[1]);
        }

        public static implicit operator JSONNode(string s)
        {
            return new JSONData(s);
        }

        public static implicit operator string(JSONNode d)
        {
            return d == null ? null : d.Value;
        }

        public static bool operator ==(JSONNode a, object b)
        {
            return (b == null && a is JSONLazyCreator) || ReferenceEquals(a, b);
        }

        public static bool operator !=(JSONNode a, object b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return this == obj;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }

    /// <summary>
    /// A JSON object; its keys are written in the order they were first set.
    /// </summary>
    public class JSONClass : JSONNode
    {
        private readonly Dictionary<string, JSONNode> mItems = new Dictionary<string, JSONNode>();

        public override JSONNode this[string key]
        {
            get { JSONNode v; return mItems.TryGetValue(key, out v) ? v : base[key]; }
            set { mItems[key] = value; }
        }

        public override int Count
        {
            get { return mItems.Count; }
        }

        internal override void Write(StringBuilder sb, string indent)
        {
            WriteItems(sb, indent, "{}", mItems);
        }
    }

    public class JSONArray : JSONNode
    {
        private readonly List<KeyValuePair<string, JSONNode>> mItems = new List<KeyValuePair<string, JSONNode>>();

        public override JSONNode this[int index]
        {
            get { return index >= 0 && index < mItems.Count ? mItems[index].Value : base[index]; }
        }

        public override int Count
        {
            get { return mItems.Count; }
        }

        public void Add(JSONNode item)
        {
            mItems.Add(new KeyValuePair<string, JSONNode>(null, item));
        }

        internal override void Write(StringBuilder sb, string indent)
        {
            WriteItems(sb, indent, "[]", mItems);
        }
    }

    /// <summary>
    /// A string, number, true, false or null, kept as the text it came as: numbers and literals
    /// are written back unquoted.
    /// </summary>
    public class JSONData : JSONNode
    {
        private readonly string mValue;
        private readonly bool mQuoted;

        public JSONData(string value) : this(value, true)
        {
        }

        public JSONData(int value) : this(value.ToString(CultureInfo.InvariantCulture), false)
        {
        }

        internal JSONData(string value, bool quoted)
        {
            mValue = value;
            mQuoted = quoted;
        }

        public override string Value
        {
            get { return mValue; }
        }

        internal override void Write(StringBuilder sb, string indent)
        {
            if (mQuoted && mValue != null) Quote(sb, mValue);
            else sb.Append(mValue ?? "null");
        }

        internal static void Quote(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (char c in s)
            {
                if (c == '"' || c == '\\') sb.Append('\\').Append(c);
                else if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4"));
                else sb.Append(c);
            }
            sb.Append('"');
        }
    }

    /// <summary>
    /// Stands for a key or index that is not there: compares equal to null, its Value is "" and it
    /// is written as null.
    /// </summary>
    public class JSONLazyCreator : JSONNode
    {
        internal override void Write(StringBuilder sb, string indent)
        {
            sb.Append("null");
        }
    }

    public static class JSON
    {
        private static readonly Regex sNumber = new Regex(@"^-?(0|[1-9][0-9]*)(\.[0-9]+)?([eE][+-]?[0-9]+)?$");

        /// <summary>
        /// Throws FormatException on text that is not JSON.
        /// </summary>
        public static JSONNode Parse(string text)
        {
            int pos = 0;
            JSONNode node = ParseValue(text, ref pos);
            SkipSpace(text, ref pos);
            if (pos < text.Length) throw Error(pos);
            return node;
        }

        private static JSONNode ParseValue(string text, ref int pos)
        {
            SkipSpace(text, ref pos);
            if (pos >= text.Length) throw Error(pos);
            char c = text[pos];
            if (c == '{' || c == '[')
            {
                JSONNode node = c == '{' ? new JSONClass() : new JSONArray();
                char close = c == '{' ? '}' : ']';
                pos++;
                if (Take(text, ref pos, close)) return node;
                do
                {
                    if (c == '[')
                    {
                        ((JSONArray)node).Add(ParseValue(text, ref pos));
                        continue;
                    }
                    SkipSpace(text, ref pos);
                    string key = ParseString(text, ref pos);
                    if (!Take(text, ref pos, ':')) throw Error(pos);
                    node[key] = ParseValue(text, ref pos);
                } while (Take(text, ref pos, ','));
                if (!Take(text, ref pos, close)) throw Error(pos);
                return node;
            }
            if (c == '"') return new JSONData(ParseString(text, ref pos));
            int start = pos;
            while (pos < text.Length && (char.IsLetterOrDigit(text[pos]) || "+-.".IndexOf(text[pos]) >= 0)) pos++;
            string token = text.Substring(start, pos - start);
            if (token == "null") return new JSONData(null, false);
            if (token == "true" || token == "false" || sNumber.IsMatch(token)) return new JSONData(token, false);
            throw Error(start);
        }

        private static string ParseString(string text, ref int pos)
        {
            if (pos >= text.Length || text[pos] != '"') throw Error(pos);
            StringBuilder sb = new StringBuilder();
            for (pos++; pos < text.Length; pos++)
            {
                char c = text[pos];
                if (c == '"')
                {
                    pos++;
                    return sb.ToString();
                }
                if (c == '\\' && ++pos < text.Length)
                {
                    c = text[pos];
                    int i = "bfnrt".IndexOf(c);
                    if (i >= 0) c = "\b\f\n\r\t"[i];
                    else if (c == 'u' && pos + 4 < text.Length)
                    {
                        c = (char)int.Parse(text.Substring(pos + 1, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                        pos += 4;
                    }
                }
                sb.Append(c);
            }
            throw Error(pos);
        }

        private static void SkipSpace(string text, ref int pos)
        {
            while (pos < text.Length && char.IsWhiteSpace(text[pos])) pos++;
        }

        private static bool Take(string text, ref int pos, char c)
        {
            SkipSpace(text, ref pos);
            if (pos >= text.Length || text[pos] != c) return false;
            pos++;
            return true;
        }

        private static FormatException Error(int pos)
        {
            return new FormatException("[SimpleJSON] not JSON at position " + pos);
        }
    }
}
