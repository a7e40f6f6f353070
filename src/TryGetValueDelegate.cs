/// <summary>
/// Delegate in the TryGetValue shape: returns whether the key was found and outputs the value.
/// </summary>
public delegate bool TryGetValueDelegate<TKey, TValue>(TKey key, out TValue value);
