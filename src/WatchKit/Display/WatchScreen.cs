namespace WatchKit.Display
{
	/// <summary>
	/// One screen for the watch, added to an IWatchKitContext and drawn by an IWatchKitRenderer.
	/// </summary>
	public class WatchScreen
	{
	}
}
