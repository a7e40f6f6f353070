using System.Collections;

namespace ALNOMEX
{
    /// <summary>
    /// The outcome of one backend call: a failure with its code and message, or the server's
    /// answer object.
    /// </summary>
    public class BackEndResult
    {
        public BackEndResult(CommandStatus status, CommandCode code, string message)
        {
            Status = status;
            Code = code;
            Message = message;
        }

        /// <summary>
        /// A parsed answer: Ok with ERR_SUCCESS; the answer's content is the caller's to read.
        /// </summary>
        public BackEndResult(IDictionary answer)
            : this(CommandStatus.Ok, CommandCode.ERR_SUCCESS, null)
        {
            Answer = answer;
        }

        public CommandStatus Status { get; private set; }

        public CommandCode Code { get; private set; }

        public string Message { get; private set; }

        /// <summary>
        /// Null for a failure.
        /// </summary>
        public IDictionary Answer { get; private set; }
    }
}
