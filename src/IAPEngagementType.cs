/// <summary>
/// Four engagement kinds; NONE is zero, so it is the default value.
/// </summary>
public enum IAPEngagementType
{
	NONE,
	OVERLAY,
	END_CARD,
	AUTOMATIC
}
