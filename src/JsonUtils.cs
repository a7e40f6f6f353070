/*
 * Extensions and helpers over SimpleJSON nodes: presence checks that treat a JSONLazyCreator,
 * which SimpleJSON returns for a missing key, as absent; type tests; and conversions to and from
 * int arrays and Vector3. MakeJsonArray builds array text by hand from strings, and the generic
 * overload first renders each item as text, then passes the list to the string overload.
 */
using SimpleJSON;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public static class JsonUtils
{
  public static bool HasKey(this JSONNode json, string key)
  {
    var obj = json.AsObject;

    if (obj == null)
      return false;

    var node = obj[key];
    // Indexing a missing key yields a lazy creator rather than null, so the node's type is checked
    // instead of its nullness.
    return !(node is JSONLazyCreator);
  }

  public static bool TryGetValue(this JSONNode json, string key, out JSONNode node)
  {
    var n = json[key];

    if (n is JSONLazyCreator)
    {
      node = null;
      return false;
    }

    node = n;
    return true;
  }

  /// <summary>
  /// Расширение для извлечения поля значения в объекте.
  /// </summary>
  public static string GetValue(this JSONClass json, string key)
  {
    JSONNode res;

    // A missing key gives null, not an empty string, so callers can tell absence apart from an
    // empty value.
    if (TryGetValue(json, key, out res))
      return res.Value;
    else
      return null;
  }

  public static bool IsNull(this JSONNode json)
  {
    return json is JSONLazyCreator;
  }

  public static bool IsObject(this JSONNode json)
  {
    return json is JSONClass;
  }

  public static bool IsArray(this JSONNode json)
  {
    return json is JSONArray;
  }

  public static bool IsData(this JSONNode json)
  {
    return json is JSONData;
  }

  /// <summary>
  /// Values are written with ToString, numbers in invariant form, so numbers and bools appear raw
  /// unless quoteValues is set.
  /// </summary>
  public static string MakeJsonArray<T>(T[] arr, bool quoteValues = false)
  {
    var list = new List<string>();

    foreach (var item in arr)
      list.Add(item is System.IFormattable formattable ? formattable.ToString(null, System.Globalization.CultureInfo.InvariantCulture) : item.ToString());

    return MakeJsonArray(list, quoteValues);
  }

  public static string MakeJsonArray(IEnumerable<string> jsonStrings, bool quoteValues = false, bool format = false)
  {
    var sb = new StringBuilder();

    sb.Append('[');

    bool first = true;
    // Items are appended verbatim, and quoteValues only adds the surrounding quotes. With format
    // set, items 1 and 2 produce the text "[\n\t1, \n\t2\n]".
    foreach (var clientStr in jsonStrings)
    {
      // Делаем json массив
      if (!first)
        sb.Append(", ");
      else
        first = false;

      if (format)
        sb.Append("\n\t");

      if (quoteValues)
        sb.Append('\"');

      sb.Append(clientStr);

      if (quoteValues)
        sb.Append('\"');
    }

    if (format)
      sb.Append('\n');

    sb.Append(']');
    return sb.ToString();
  }

  /// <summary>
  /// Для сериализации строковых коллекций используйте MakeJsonArray.
  /// </summary>
  public static JSONArray ToJson(IEnumerable<string> list)
  {
    var arr = new JSONArray();

    foreach (var str in list)
      arr.Add(str);

    return arr;
  }

  public static JSONArray CreateArray()
  {
    return new JSONArray();
  }

  public static JSONClass CreateObject()
  {
    return new JSONClass();
  }

  public static int[] ToIntArray(this JSONNode jsonArr)
  {
    // Length comes from the node's Count, and each element is read with AsInt, so [1, 2, 3] gives
    // {1, 2, 3}.
    var intArr = new int[jsonArr.Count];

    for (int i = 0; i < intArr.Length; i++)
      intArr[i] = jsonArr[i].AsInt;

    return intArr;
  }

  public static JSONClass ToJson(Vector3 v)
  {
    var json = CreateObject();
    // Components are stored as strings in invariant formatting, as ToVector3 reads them.
    json["x"] = v.x.ToString(System.Globalization.CultureInfo.InvariantCulture);
    json["y"] = v.y.ToString(System.Globalization.CultureInfo.InvariantCulture);
    json["z"] = v.z.ToString(System.Globalization.CultureInfo.InvariantCulture);
    return json;
  }

  public static Vector3 ToVector3(this JSONNode json)
  {
    // Components are read by key, so field order in the JSON does not matter and extra keys are
    // ignored.
    return new Vector3
    {
      x = json["x"].AsFloat,
      y = json["y"].AsFloat,
      z = json["z"].AsFloat
    };
  }

}
