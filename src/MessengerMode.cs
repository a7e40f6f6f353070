/// <summary>
/// Two modes; DontRequireReceiver is zero, so it is the default value.
/// </summary>
public enum MessengerMode
{
	DontRequireReceiver,
	RequireReceiver
}
