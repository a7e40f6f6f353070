/*
 * Re-indents a JSON string in one pass, character by character. It puts a line break after each
 * opening bracket and comma and before each closing bracket, and a space after each colon, while
 * leaving text inside strings untouched. Whitespace already in the input is copied as is.
 */
using UnityEngine;
using System.Text;
using System.Linq;

public class JsonHelper
{
    /// <summary>
    /// 格式化json字符串
    /// </summary>
    /// <param name="jsonString">未格式化的json字符串</param>
    /// <returns>已格式化的json字符串</returns>
    public static string FormatJsonString(string jsonString, string indentString = "\t")
    {
        int indentation = 0;
        bool quoteFlag = false; //在双引号范围内
        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < jsonString.Length; i++) {
            char ch = jsonString[i];
            switch (ch) {
                case '[':
                case '{':
                    sb.Append( ch );
                    if (!quoteFlag) {
                        sb.AppendLine();
                        // An opening bracket raises the depth first, so its contents sit one
                        // indentString deeper; "{}" becomes a brace, a line holding one indent,
                        // and a closing brace at the old depth.
                        Enumerable.Range( 0, ++indentation ).ForEach( item => {
                            sb.Append( indentString );
                        } );
                    }
                    break;
                case ']':
                case '}':
                    if (!quoteFlag) {

                        sb.AppendLine();
                        Enumerable.Range( 0, --indentation ).ForEach( item => {
                            sb.Append( indentString );
                        } );
                    }
                    sb.Append( ch );
                    break;
                case '"':
                    sb.Append( ch );
                    bool escaped = false;
                    int index = i;
                    // Counts the backslashes right before the quote: an odd count means the quote
                    // is escaped and the string stays open, so one backslash before it escapes it
                    // and two do not.
                    while (index > 0 && jsonString[--index] == '\\') {
                        escaped = !escaped;
                    }
                    if (!escaped) {
                        quoteFlag = !quoteFlag;
                    }
                    break;
                case ',':
                    sb.Append( ch );
                    if (!quoteFlag) {
                        sb.AppendLine();
                        Enumerable.Range( 0, indentation ).ForEach( item => {
                            sb.Append( indentString );
                        } );
                    }
                    break;
                case ':':
                    sb.Append( ch );
                    if (!quoteFlag) {
                        sb.Append( " " );
                    }
                    break;

                default:
                    sb.Append( ch );
                    break;
            }
        }
        return sb.ToString();
    }
}
