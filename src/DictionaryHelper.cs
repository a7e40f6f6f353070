using System.Collections.Generic;

public static class DictionaryHelper
{

  /// <summary>
  /// Swaps keys and values. When several keys share one value, the key enumerated last wins, so the
  /// result can have fewer entries than the input.
  /// </summary>
  public static Dictionary<TValue, TKey> Reflect<TKey, TValue>(Dictionary<TKey, TValue> dict)
  {
    var result = new Dictionary<TValue, TKey>();

    foreach (var pair in dict)
	{
      result[pair.Value] = pair.Key;
	}

    return result;
  }

  /// <summary>
  /// Создает словарь на основе интерсекции ключей первого и второго словаря.
  /// </summary>
  /// <param name="one">Первый словарь.</param>
  /// <param name="other">Второй словарь.</param>
  /// <param name="resolveWithFirst">True, если конфликты при добавлении будут разрешаться значением первого словаря. False - если значением второго словаря.</param>
  /// <returns>Словарь с значениями ключей из обоих словарей.</returns>
  public static Dictionary<TKey, TValue> Intersection<TKey, TValue>(Dictionary<TKey, TValue> one, Dictionary<TKey, TValue> other, bool resolveWithFirst)
  {
    // Only keys present in both dictionaries survive; the flag picks whose value is kept, never
    // merges them.
    var result = new Dictionary<TKey, TValue>();

    foreach (var current in one)
    {
      TValue other_value;

      if (other.TryGetValue(current.Key, out other_value))
        result.Add
        (
          current.Key,
          resolveWithFirst ? current.Value : other_value
        );
    }

    return result;
  }

  /// <summary>
  /// Создает словарь на основе объединения двух словарей.
  /// </summary>
  /// <param name="one">Первый словарь.</param>
  /// <param name="other">Второй словарь.</param>
  /// <param name="resolveWithFirst">True, если конфликты при добавлении будут разрешаться значением первого словаря. False - если значением второго словаря.</param>
  /// <returns>Объединенный словарь.</returns>
  public static Dictionary<TKey, TValue> Union<TKey, TValue>(Dictionary<TKey, TValue> one, Dictionary<TKey, TValue> other, bool resolveWithFirst)
  {
    // The dictionary whose values must win is copied second so its entries overwrite on shared
    // keys.
    var firstDict = resolveWithFirst ? other : one;
    var secondDict = resolveWithFirst ? one : other;

    // Copies the losing dictionary first; keys unique to either side always appear in the result.
    var result = new Dictionary<TKey, TValue>(firstDict);

    foreach (var current in secondDict)
      result[current.Key] = current.Value;

    return result;
  }

  /// <summary>
  /// Создает словарь на основе данных первого, не содержащихся во втором.
  /// </summary>
  /// <param name="one">Первый словарь.</param>
  /// <param name="other">Второй словарь.</param>
  /// <returns>Словарь с данными первого, не содержащихся во втором.</returns>
  public static Dictionary<TKey, TValue> Subtract<TKey, TValue>(Dictionary<TKey, TValue> one, Dictionary<TKey, TValue> other)
  {
    var result = new Dictionary<TKey, TValue>();

    foreach (var current in one)
    {
      // Only keys are compared; a matching key with a different value still removes the entry.
      if (!other.ContainsKey(current.Key))
        result.Add(current.Key, current.Value);
    }

    return result;
  }

  /// <summary>
  /// Создает словарь на основе данных полученных свзяыванием ключей из первого словаря со значениями второго.
  /// </summary>
  /// <param name="keyDict">Словарь с ключами для результирующего словаря.</param>
  /// <param name="valueDict">Словарь со значениями.</param>
  /// <returns>Словарь с ключами первого словаря и значениями второго.</returns>
  public static Dictionary<TKey, TValue> LinkWithKey<TKey, TValue>(Dictionary<TKey, TKey> keyDict, Dictionary<TKey, TValue> valueDict)
  {
    var result = new Dictionary<TKey, TValue>();

    // Each value of keyDict is looked up as a key in valueDict; entries whose lookup fails are
    // dropped silently.
    foreach (var current in keyDict)
    {
      TValue target;

      if (valueDict.TryGetValue(current.Value, out target))
        result.Add(current.Key, target);
    }

    return result;
  }

  public static void PrintAll<TKey, TValue>(Dictionary<TKey, TValue> dict)
  {
    foreach (KeyValuePair<TKey, TValue> pair in dict)
    {
      ALNOMEX.Log.Trace("\nKey: " + pair.Key + "\nValue: " + pair.Value + "\n");
    }
  }

  /// <summary>
  /// Order follows dictionary enumeration, which is not guaranteed to match insertion order.
  /// </summary>
  public static List<KeyValuePair<TKey, TValue>> ToList<TKey, TValue>(Dictionary<TKey, TValue> dict)
  {
    var list = new List<KeyValuePair<TKey, TValue>>();

    foreach (var pair in dict)
      list.Add(pair);

    return list;
  }

}
