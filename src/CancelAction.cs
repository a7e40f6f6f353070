/// <summary>
/// A parameterless cancel callback, fired through Extension.Fire.
/// </summary>
public delegate void CancelAction();
