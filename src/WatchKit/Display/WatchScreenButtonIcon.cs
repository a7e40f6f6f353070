/*
 * Four button icon choices; None is zero, so it is the default value.
 */
namespace WatchKit.Display
{
	public enum WatchScreenButtonIcon
	{
		None,
		Happy,
		Silver,
		Rubies
	}
}
