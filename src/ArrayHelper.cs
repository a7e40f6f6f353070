using System;

public static class ArrayHelper
{
  /// <summary>
  /// True when the array holds an element equal to value (by the type's default equality).
  /// </summary>
  public static bool Exists<T>(T[] array, T value)
  {
    return Array.IndexOf(array, value) >= 0;
  }
}
