/// <summary>
/// None is explicitly -1, so Male is 0 and Female 1; default(VungleGender) is therefore Male.
/// </summary>
public enum VungleGender
{
	None = -1,
	Male,
	Female
}
