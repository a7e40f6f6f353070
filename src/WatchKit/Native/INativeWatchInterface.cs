/*
 * Native watch messaging: sends named events with a string parameter, subscribes or unsubscribes
 * by event name, and delivers incoming events, with their sender, through OnReceive.
 */
namespace WatchKit.Native
{
	public delegate void NativeWatchEventHandler(string eventName, string parameter, INativeWatchInterface sender);
	public interface INativeWatchInterface
	{
		event NativeWatchEventHandler OnReceive;

		void SendMessage(string eventName, string parameter);

		void Subscribe(string eventName);

		void Unsubscribe(string eventName);
	}
}
