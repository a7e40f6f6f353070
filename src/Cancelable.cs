using System.Runtime.InteropServices;

/// <summary>
/// Defines cancellable entity.
/// </summary>
/// <typeparam name="T"></typeparam>
public sealed class Cancelable<T> : ICancelable<T>
{
    private T mValue;
    private bool mCancelled;

    /// <summary>
    /// Initializes a new instance of the Cancelable class.
    /// </summary>
    /// <param name="value">Value which is associated with this cancelable instance.</param>
    public Cancelable([Optional] T value)
    {
        mValue = value;
    }

    /// <summary>
    /// Marks cancelable as cancelled.
    /// </summary>
    public void Cancel()
    {
        mCancelled = true;
    }

    /// <summary>
    /// Gets whether this entity is cancelled.
    /// </summary>
    public bool isCanceled
    {
        get { return mCancelled; }
    }

    /// <summary>
    /// Gets value.
    /// </summary>
    public T Value
    {
        get { return mValue; }
    }
}
