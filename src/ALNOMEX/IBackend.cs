/*
 * Runs a CommandsPack either blocking, returning a BackEndResult, or asynchronously, handing it to
 * onResult, with settable session and user identifiers.
 */
using System;

namespace ALNOMEX
{
	public interface IBackend
	{
		string SessionIdentifier { get; set; }

		string UserIdentifier { get; set; }

		BackEndResult Invoke(CommandsPack commands);

		IAsyncResult InvokeAsync(CommandsPack commands, Action<BackEndResult> onResult, bool commandTypeAsync);
	}
}
