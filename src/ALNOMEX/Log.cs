/*
 * Sends log text to the LogAndroid handlers and also keeps the latest 100 entries in memory for
 * GetLog. Messages carry a group and a thread tag. LogContext collects text in a builder and emits
 * it once, through Leave, when it is disposed. Methods marked Conditional("AQUALOG") are dropped
 * from callers whose file does not define AQUALOG, and this removes both the handler call and the
 * in-memory copy.
 */
#define AQUALOG
using System;
using System.Collections.Generic;
using System.Text;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace ALNOMEX
{
    public static class Log
    {
        static readonly Action<string> mTrace   = LogAndroid.Log;
        static readonly Action<string> mLog     = LogAndroid.Log;
        static readonly Action<string> mWarning = LogAndroid.LogWarning;
        static readonly Action<string> mError   = LogAndroid.LogError;
        

        public static string GetLog(bool reverse = false)
        {
            return StringsLog.GetLog(reverse);
        }


        /// <summary>
        /// Group names must match exactly, case included. Any other group, including the empty
        /// default from Enter, goes to the plain handler, which Trace also uses.
        /// </summary>
        static Action<string> GetHandler(string group)
        {
            switch(group)
            {
            case "Warning": return mWarning;
            case "Error": return mError;
            case "Trace": return mTrace;
            default: return mLog;
            }
        }




         /// <summary>
         /// Enter is not conditional, so a context always exists. Wrap it in using so that Dispose
         /// calls Leave.
         /// </summary>
         [DebuggerHidden]
         public static LogContext Enter(string group = "") {
            return LogContext.Create(group);
        }

        [Conditional("AQUALOG")]
        [DebuggerHidden]
        public static void Leave(LogContext ctx)
        {
            // The handler gets the text now. The stored entry formats ctx only when GetLog runs,
            // so it shows the context's text as it is at that time, not at Leave.
            var handler = GetHandler(ctx.Group);
            handler(string.Format("[{0}]{2}:  {1}", ctx.Group, ctx, GetThreadTag()));
            StringsLog.AddStringLog("[{0}]{2}:  {1}", ctx.Group, ctx, GetThreadTag());
        }

        static string GetThreadTag()
        {
            var threadId = Thread.CurrentThread.ManagedThreadId;
            // Managed thread id 1 gets no tag. Any other thread gets " #" plus its id, such as "
            // #7", placed right after the group bracket.
            return threadId == 1 ? string.Empty : " #" + threadId;
        }

        [Conditional("AQUALOG")]
        [DebuggerHidden]
        public static void Write(string group, string format, params object[] args)
        {
            // In the output layout {0} is the group, {2} the thread tag and {1} the message,
            // giving for example "[Net] #5:  text".
            var msg = string.Format(format, args);
            var handler = GetHandler(group);
            
            handler(string.Format("[{0}]{2}:  {1}", group, msg, GetThreadTag()));
            // The thread tag is taken now, while the stored entry writes the line only when the
            // log is built.
            StringsLog.AddStringLog("[{0}]{2}:  {1}", group, msg, GetThreadTag());

        }

        [Conditional("AQUALOG")]
        [DebuggerHidden]
        public static void Write(string group, string message)
        {
            var handler = GetHandler(group);
            handler(string.Format("[{0}]{2}:  {1}", group, message, GetThreadTag()));
            StringsLog.AddStringLog(string.Format("[{0}]{2}:  {1}", group, message, 
                                                   GetThreadTag()));

        }

        

        [Conditional("AQUALOG")]
        [DebuggerHidden]
        public static void Error(string message)
        {
           // Unlike Write, the Error, Warning and Trace methods pass the message on as is, with no
           // group or thread tag.
           mError(message);
            StringsLog.AddStringLog(message);
            
        }
        [Conditional("AQUALOG")]
        [DebuggerHidden]
        public static void Error(string format, params object[] args)
        {
            Error(string.Format(format, args));
        }
        [Conditional("AQUALOG")]
        [DebuggerHidden]
        public static void Warning(string message)
        {
            mWarning(message);
            StringsLog.AddStringLog(message);
            
        }

        [Conditional("AQUALOG")]
        [DebuggerHidden]
        public static void WarningIfFail(Func<bool> test, string format, params object[] args)
        {
            WarningIfFail(test, string.Format(format, args));
        }

        [Conditional("AQUALOG")]
        [DebuggerHidden]
        public static void WarningIfFail(Func<bool> test, string message)
        {
            // The warning is logged only when test returns false. Test itself runs only where this
            // call is compiled in.
            if (test()) return;
            mWarning(message);
            StringsLog.AddStringLog(message);
        }


        [Conditional("AQUALOG")]
        [DebuggerHidden]
        public static void Warning(string format, params object[] args)
        {
            Warning(string.Format(format, args));
        }
        [Conditional("AQUALOG")]
        [DebuggerHidden]
        public static void Trace(string message)
        {
            mTrace(message);
            StringsLog.AddStringLog(message);
            
        }
        [Conditional("AQUALOG")]
        [DebuggerHidden]
        public static void Trace(string format, params object[] args)
        {
            Trace(string.Format(format, args));
        }




        /// <summary>
        /// Not conditional, so exceptions go to ExceptionLogger even where AQUALOG is undefined.
        /// </summary>
        public static void ReportException(Exception e, bool saveSaveFile = false)
        {
            ExceptionLogger.Log(e, saveSaveFile);
        }


        /// <summary>
        /// Entries are stored as deferred actions on a StringBuilder, so the formatting cost is
        /// paid only when the log is read.
        /// </summary>
        class StringsLog
        {
            const int MaxStrings = 100;
            /// <summary>
            /// Adding and building lock the queue, so several threads may log at once.
            /// </summary>
            static Queue<Action<StringBuilder>> mStringsLog = new Queue<Action<StringBuilder>>();

            public static void AddStringLog(string s)
            {
                AddStringLog(x =>
                {
                    x.AppendLine(s);

                });
            }
            public static void AddStringLog(string s, params object[] obs)
            {
                AddStringLog(x =>
                {
                    x.AppendFormat(s, obs);
                    x.AppendLine();

                });
            }
            static void AddStringLog(Action<StringBuilder> log)
            {
                if (log == null)
                    return;
                lock (mStringsLog)
                {
                    // Once 100 entries are held, each new entry drops the oldest, which keeps a
                    // fixed window.
                    if (mStringsLog.Count == MaxStrings)
                    {
                        mStringsLog.Dequeue();
                    }
                    mStringsLog.Enqueue(log);
                }
            }

            public static void BuildStrings(StringBuilder bld, bool reverse = false)
            {
                lock (mStringsLog)
                {
                    if (!reverse)
                    {
                        // Extension.ForEach, oldest entry first.
                        mStringsLog.ForEach(x =>
                        {
                            x(bld);

                        });
                    }
                    else
                    {
                        // Copying to a list leaves the queue's order untouched and lets the newest
                        // entry come first.
                        var list = new List<Action<StringBuilder>>(mStringsLog);
                        list.Reverse();
                        list.ForEach(x =>
                        {
                            x(bld);
                        });

                    }
                }
            }

            public static string GetLog(bool reverse = false)
            {
                var sb = new StringBuilder();
                BuildStrings(sb, reverse);
                return sb.ToString();
            }
        }




		/// <summary>
		/// Text built here is emitted only on Dispose, as one entry under the context's group.
		/// Appends lock the context, so several threads may add to the same context.
		/// </summary>
		public class LogContext : IDisposable
        {
            StringBuilder sb = new StringBuilder();
            string group = string.Empty;

            private LogContext(string group)
            {

                this.group = group;
            }

            public string Group
            {
                get { return group; }
            }

            public static LogContext Create(string group)
            {
                return new LogContext(group);
            }

            [Conditional("AQUALOG")]
            public void Clear()
            {
                // Setting Length to 0 empties the builder but keeps its capacity.
                sb.Length = 0;
            }

            [Conditional("AQUALOG")]
            public void AppendFormat(string format, params object[] args)
            {
                lock (this)
                {
                    sb.AppendFormat(format, args);
                }
            }

            [Conditional("AQUALOG")]
            public void Append(string str)
            {
                lock (this)
                {
                    sb.Append(str);
                }
            }

            [Conditional("AQUALOG")]
            public void AppendLine(string message)
            {
                lock (this)
                {
                    sb.AppendLine(message);
                }
            }
            [Conditional("AQUALOG")]
            public void AppendFormatLine(string format, params object[] args)
            {
                lock (this)
                {
                    sb.AppendFormat(format, args);
                    sb.Append(Environment.NewLine);
                }
            }

            
             public void Dispose() {
                // Leave is Conditional, but this file defines AQUALOG, so Dispose always logs.
                ALNOMEX.Log.Leave(this);
            }


            public override string ToString()
            {
                return sb.ToString();
            }

            public string ToString(bool bIncludeGroup)
            {
                // Uses the same layout as Leave, with the thread tag of whoever calls ToString.
                if (bIncludeGroup)
                    return string.Format("[{0}]{2}:  {1}", Group, this, Log.GetThreadTag());
                else
                    return ToString();
            }
        }
	}
}
