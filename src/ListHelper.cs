/*
 * Returns one's items absent from other, keeping order and duplicates; each check scans other
 * linearly.
 */
using System.Collections.Generic;

public static class ListHelper
{

  public static List<TValue> Subtract<TValue>(this List<TValue> one, List<TValue> other)
  {
    var result = new List<TValue>();

    for (int i = 0; i < one.Count; i++)
    {
      if (!other.Contains(one[i]))
        result.Add(one[i]);
    }

    return result;
  }

}
