/*
 * Renderer that draws one WatchScreen per RenderScreen call.
 */
using WatchKit.Display;

namespace WatchKit
{
	public interface IWatchKitRenderer
	{
		void RenderScreen(WatchScreen screen);
	}
}
