using System;

namespace ALNOMEX
{
    /// <summary>
    /// Base of the backends: holds the session and user, makes Invoke a wait on InvokeAsync, and
    /// builds each pack's address.
    /// </summary>
    public abstract class AbstractBackend : IBackend
    {
        public string SessionIdentifier { get; set; }

        public string UserIdentifier { get; set; }

        /// <summary>
        /// How long Invoke waits for the answer.
        /// </summary>
        protected abstract double syncCallTimeOutSeconds { get; }

        public abstract IAsyncResult InvokeAsync(CommandsPack commands, Action<BackEndResult> onResult, bool commandTypeAsync);

        /// <summary>
        /// Runs InvokeAsync and waits on its handle; with no result within syncCallTimeOutSeconds
        /// it gives a network error "Time out!".
        /// </summary>
        public BackEndResult Invoke(CommandsPack commands)
        {
            BackEndResult result = null;
            var call = InvokeAsync(commands, r => result = r, false);
            call.AsyncWaitHandle.WaitOne(TimeSpan.FromSeconds(syncCallTimeOutSeconds));
            return result ?? new BackEndResult(CommandStatus.Error, CommandCode.ERR_NETWORK_ERROR, "Time out!");
        }

        /// <summary>
        /// The server address with a query telling the call type and, when set, the user; e.g.
        /// http://host/api?async=1&amp;uid=42.
        /// </summary>
        protected Uri BuildAddress(Uri address, CommandsPack commands, bool commandTypeAsync)
        {
            var query = "async=" + (commandTypeAsync ? "1" : "0");
            if (!UserIdentifier.IsNullOrEmpty())
                query += "&uid=" + Uri.EscapeDataString(UserIdentifier);
            return new UriBuilder(address) { Query = query }.Uri;
        }
    }
}
