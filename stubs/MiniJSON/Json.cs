// Replacement of the outside MiniJSON library: Json.Deserialize and Json.Serialize, written from
// their callers (BackendProviderUnityEngine, AssetBundleDescriptor, ALNOMEX.JsonObject/JsonArray).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace MiniJSON
{
	public static class Json
	{
		/// <summary>
		/// Objects come back as Dictionary&lt;string, object&gt;, arrays as List&lt;object&gt;, whole
		/// numbers as long, other numbers as double; the literal null gives null. Text that is not
		/// JSON throws FormatException.
		/// </summary>
		public static object Deserialize(string json)
		{
			// A null text throws ArgumentNullException in this stub, whereas MiniJSON returns null
			// for it.
			if (json == null) throw new ArgumentNullException("json");
			var parser = new Parser(json);
			var value = parser.ParseValue();
			parser.SkipWhite();
			// Text left over after the first value throws here; MiniJSON reads the first value and
			// ignores whatever follows it.
			if (parser.pos < json.Length) throw parser.Error("end of text expected");
			return value;
		}

		/// <summary>
		/// Writes compact JSON: dictionaries as objects (keys as strings), any other IEnumerable as an
		/// array, numbers in invariant culture; any other value as the string of its ToString().
		/// </summary>
		public static string Serialize(object obj)
		{
			var sb = new StringBuilder();
			SerializeValue(obj, sb);
			return sb.ToString();
		}

		class Parser
		{
			readonly string text;
			public int pos;

			public Parser(string text) { this.text = text; }

			public FormatException Error(string what)
			{
				return new FormatException("Invalid JSON at " + pos + ": " + what);
			}

			public void SkipWhite()
			{
				while (pos < text.Length && (text[pos] == ' ' || text[pos] == '\t' || text[pos] == '\n' || text[pos] == '\r')) pos++;
			}

			char Next()
			{
				SkipWhite();
				if (pos >= text.Length) throw Error("unexpected end");
				return text[pos];
			}

			void Expect(char c)
			{
				if (Next() != c) throw Error("'" + c + "' expected");
				pos++;
			}

			public object ParseValue()
			{
				char c = Next();
				switch (c)
				{
					case '{': return ParseObject();
					case '[': return ParseArray();
					case '"': return ParseString();
					case 't': return Literal("true", true);
					case 'f': return Literal("false", false);
					case 'n': return Literal("null", null);
				}
				if (c == '-' || (c >= '0' && c <= '9')) return ParseNumber();
				// A token that starts no value throws FormatException in this stub, while MiniJSON
				// gives null for it instead of throwing.
				throw Error("value expected");
			}

			object Literal(string word, object value)
			{
				if (string.CompareOrdinal(text, pos, word, 0, word.Length) != 0) throw Error(word + " expected");
				pos += word.Length;
				return value;
			}

			Dictionary<string, object> ParseObject()
			{
				var result = new Dictionary<string, object>();
				pos++;
				if (Next() == '}') { pos++; return result; }
				while (true)
				{
					if (Next() != '"') throw Error("key expected");
					var key = ParseString();
					Expect(':');
					result[key] = ParseValue();
					if (Next() == ',') { pos++; continue; }
					Expect('}');
					return result;
				}
			}

			List<object> ParseArray()
			{
				var result = new List<object>();
				pos++;
				if (Next() == ']') { pos++; return result; }
				while (true)
				{
					result.Add(ParseValue());
					if (Next() == ',') { pos++; continue; }
					Expect(']');
					return result;
				}
			}

			string ParseString()
			{
				var sb = new StringBuilder();
				pos++;
				while (true)
				{
					if (pos >= text.Length) throw Error("unterminated string");
					char c = text[pos++];
					if (c == '"') return sb.ToString();
					if (c < ' ') throw Error("control character in string");
					if (c != '\\') { sb.Append(c); continue; }
					if (pos >= text.Length) throw Error("unterminated string");
					c = text[pos++];
					switch (c)
					{
						case '"': case '\\': case '/': sb.Append(c); break;
						case 'b': sb.Append('\b'); break;
						case 'f': sb.Append('\f'); break;
						case 'n': sb.Append('\n'); break;
						case 'r': sb.Append('\r'); break;
						case 't': sb.Append('\t'); break;
						case 'u':
							int code;
							if (pos + 4 > text.Length || !int.TryParse(text.Substring(pos, 4), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out code))
								throw Error("bad \\u escape");
							sb.Append((char)code);
							pos += 4;
							break;
						default: throw Error("bad escape");
					}
				}
			}

			object ParseNumber()
			{
				int start = pos;
				if (text[pos] == '-') pos++;
				int digits = Digits();
				if (digits == 0 || (digits > 1 && text[pos - digits] == '0')) throw Error("bad number");
				bool whole = true;
				if (pos < text.Length && text[pos] == '.')
				{
					pos++;
					whole = false;
					if (Digits() == 0) throw Error("bad number");
				}
				if (pos < text.Length && (text[pos] == 'e' || text[pos] == 'E'))
				{
					pos++;
					whole = false;
					if (pos < text.Length && (text[pos] == '+' || text[pos] == '-')) pos++;
					if (Digits() == 0) throw Error("bad number");
				}
				var number = text.Substring(start, pos - start);
				long l;
				if (whole && long.TryParse(number, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out l)) return l;
				return double.Parse(number, NumberStyles.Float, CultureInfo.InvariantCulture);
			}

			int Digits()
			{
				int start = pos;
				while (pos < text.Length && text[pos] >= '0' && text[pos] <= '9') pos++;
				return pos - start;
			}
		}

		static void SerializeValue(object value, StringBuilder sb)
		{
			if (value == null)
			{
				sb.Append("null");
			}
			else if (value is string)
			{
				SerializeString((string)value, sb);
			}
			else if (value is bool)
			{
				sb.Append((bool)value ? "true" : "false");
			}
			else if (value is IDictionary)
			{
				var dict = (IDictionary)value;
				bool first = true;
				sb.Append('{');
				foreach (DictionaryEntry entry in dict)
				{
					if (!first) sb.Append(',');
					first = false;
					SerializeString(entry.Key.ToString(), sb);
					sb.Append(':');
					SerializeValue(entry.Value, sb);
				}
				sb.Append('}');
			}
			else if (value is IEnumerable)
			{
				bool first = true;
				sb.Append('[');
				foreach (var item in (IEnumerable)value)
				{
					if (!first) sb.Append(',');
					first = false;
					SerializeValue(item, sb);
				}
				sb.Append(']');
			}
			else if (!(value is Enum) && Type.GetTypeCode(value.GetType()) >= TypeCode.SByte && Type.GetTypeCode(value.GetType()) <= TypeCode.Decimal)
			{
				sb.Append(Convert.ToString(value, CultureInfo.InvariantCulture));
			}
			else
			{
				SerializeString(value.ToString(), sb);
			}
		}

		static void SerializeString(string s, StringBuilder sb)
		{
			sb.Append('"');
			foreach (char c in s)
			{
				switch (c)
				{
					case '"': sb.Append("\\\""); break;
					case '\\': sb.Append("\\\\"); break;
					case '\b': sb.Append("\\b"); break;
					case '\f': sb.Append("\\f"); break;
					case '\n': sb.Append("\\n"); break;
					case '\r': sb.Append("\\r"); break;
					case '\t': sb.Append("\\t"); break;
					default:
						if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4"));
						else sb.Append(c);
						break;
				}
			}
			sb.Append('"');
		}
	}
}
