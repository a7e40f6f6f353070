/// <summary>
/// Two ad orientation choices; AutoRotate is zero, so it is the default value.
/// </summary>
public enum VungleAdOrientation
{
	AutoRotate,
	MatchVideo
}
