using System;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// Класс, расширяющий класс стандартных операций со строками.
/// </summary>
public static class StringUtils
{
  public class NegativeTimeException : Exception
  {
    public NegativeTimeException() { }
    public NegativeTimeException(string message) : base(message) { }
  }

  private static readonly char[] NUMBER_ADDITIONAL_CHARS = new[]{ ' ', ',', '.' };

  /// <summary>
  /// Преобразовать указанное количество секунд в строку.
  /// </summary>
  /// <param name="seconds">Количество секунд</param>
  /// <param name="showHours">Показать часы?</param>
  /// <param name="showMinutes">Показать минуты?</param>
  /// <returns>Строка секунд в формате "hh:mm:ss".</returns>
  public static string TimeToString(int seconds, bool showHours = true, bool showMinutes = true)
  {
    // Negative input throws rather than formatting a minus sign.
    if (seconds < 0)
      throw new NegativeTimeException("getTimeText() negative time!");

    var result = string.Empty;
    // With hours hidden they still are subtracted, so 3725 seconds with showHours false gives
    // "02:05", not minutes over sixty.
    var hours = seconds / 3600;
    seconds -= hours * 3600;
    var minutes = seconds / 60;
    seconds -= minutes * 60;

    if (showHours)
      result += NormalizeNumber(hours) + ":";
    if (showMinutes)
      result += NormalizeNumber(minutes) + ":";
    result += NormalizeNumber(seconds);

    return result;
  }

  /// <summary>
  /// Форматировать число в определенный вид, дополняя его нулями в начале, если это необходимо.
  /// </summary>
  /// <param name="value">Исходное число.</param>
  /// <param name="minLength">Минимальная требуемая длина числа.</param>
  /// <returns>Форматированное число</returns>
  public static string NormalizeNumber(int value, int minLength = 2)
  {
    string result = string.Empty;
    int maxForThis = 10;
    // Adds a zero for each power of ten the value is below: 7 with length 3 gives "007"; longer
    // values are not cut.
    for (int i = 1; i < minLength; i++)
    {
      if (value < maxForThis)
        result += "0";
      maxForThis *= 10;
    }
    result += value;
    return result;
  }

  /// <summary>
  /// Форматировать число, разбивая его разряды на группы указанным разделителем.
  /// </summary>
  /// <param name="value">Value.</param>
  /// <param name="groupBy">Group by.</param>
  /// <param name="separator">Separator.</param>
  public static string FormatNumber(int value, int groupBy = 3, char separator = ' ')
  {
    StringBuilder stringBuilder = new StringBuilder(value.ToString());

    // Inserts from the right end leftwards, so earlier insertions don't shift later positions:
    // 1234567 gives "1 234 567".
    for (int i = (stringBuilder.Length - groupBy); i > (value < 0 ? 1 : 0); i -= groupBy)
    {
      stringBuilder.Insert(i, separator);
    }

    return stringBuilder.ToString();
  }

  public static string Join<T>(List<T> values, string separator)
  {
    var sb = new StringBuilder();

    for (int i = 0; i < values.Count; i++)
    {
      if (i > 0)
        sb.Append(separator);

      sb.Append(values[i]);
    }

    return sb.ToString();
  }

  public static string Join<T>(T[] values, string separator)
  {
    var sb = new StringBuilder();

    for (int i = 0; i < values.Length; i++)
    {
      if (i > 0)
        sb.Append(separator);

      sb.Append(values[i]);
    }

    return sb.ToString();
  }

  public static T ParseEnum<T>(string value)
  {
    return (T)Enum.Parse(typeof(T), value, true);
  }

  public static bool TryParseEnum<T>(string value, out T enumValue)
  {
    // IsDefined is case-sensitive, unlike the parse that follows, so differently cased names
    // return false.
    if (Enum.IsDefined(typeof(T), value))
    {
      enumValue = (T)Enum.Parse(typeof(T), value, true);
      return true;
    }

    enumValue = default(T);
    return false;
  }

  public static string NormalizeLineBreaks(string str)
  {
    var sb = new StringBuilder(str);
    NormalizeLineBreaks(sb);
    return sb.ToString();
  }

  public static void NormalizeLineBreaks(StringBuilder sb)
  {
    // First collapses all endings to "\n", then expands each to "\r\n"; doing the last step first
    // would double existing pairs.
    sb.Replace("\r\n", "\n");
    sb.Replace("\r", "\n");
    sb.Replace("\n", "\r\n");
  }

  public static string Reverse(this string str)
  {
    var charArr = str.ToCharArray();
    Array.Reverse(charArr);
    return new string(charArr);
  }

  /// <summary>
  /// Очищается строка от всех символов, кроме цифр, пробелов и точек/запятых.
  /// </summary>
  public static string ExtractNumbersChars(this string str)
  {
    var sb = new StringBuilder(str);

    // Walks backwards so removing a character doesn't shift indices still to be checked.
    for (int i = sb.Length - 1; i >= 0; i--)
    {
      if (ArrayHelper.Exists(NUMBER_ADDITIONAL_CHARS, sb[i]))
        continue;

      if (char.IsNumber(sb[i]))
        continue;

      sb.Remove(i, 1);
    }

    // Separators left at either end after filtering are trimmed, so "a1,5." yields "1,5".
    return sb.ToString().Trim(NUMBER_ADDITIONAL_CHARS);
  }

  /// <summary>
  /// Построить строку запроса (query string). Если параметры равны null, выбрасывает ArgumentNullException.
  /// </summary>
  /// <param name="queryParameters">Параметры строки запроса.</param>
  /// <param name="keyValueSeparator">Разделитель ключей и значений.</param>
  /// <param name="pairSeparator">Разделитель пар параметр-значение.</param>
  /// <returns>Строка запроса.</returns>
  public static string BuildUriQuery<T>(
    this ICollection<KeyValuePair<string, T>> queryParameters, 
    char keyValueSeparator = '=',
    char pairSeparator = '&'
  )
  {
    if (queryParameters == null)
    {
      throw new ArgumentNullException("queryParameters");
    }

    if (queryParameters.Count == 0)
    {
      return string.Empty;
    }

    var queryBuilder = new StringBuilder();

    foreach (KeyValuePair<string, T> pair in queryParameters)
    {
      string key = pair.Key;
      T value = pair.Value;

      // Separator goes before every pair except the first; keys and values are appended without
      // URL encoding.
      if (queryBuilder.Length > 0)
      {
        queryBuilder.Append(pairSeparator);
      }
      queryBuilder.Append(key);
      queryBuilder.Append(keyValueSeparator);
      queryBuilder.Append(value);
    }

    return queryBuilder.ToString();
  }
}
