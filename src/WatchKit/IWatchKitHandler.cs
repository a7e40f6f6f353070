/*
 * Named handler with a priority that processes a shared IWatchKitContext.
 */
namespace WatchKit
{
	public interface IWatchKitHandler
	{
		string name { get; }

		int priority { get; }

		void Process(IWatchKitContext context);
	}
}
