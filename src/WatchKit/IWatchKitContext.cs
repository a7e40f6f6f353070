/*
 * Collects screens with priorities, can be cleared, and renders them through an IWatchKitRenderer.
 */
using WatchKit.Display;

namespace WatchKit
{
	public interface IWatchKitContext
	{
		void AddScreen(WatchScreen screen, int priority);

		void Clear();

		void Render(IWatchKitRenderer renderer);
	}
}
