/*
 * Forwards exceptions to a logger once one is installed. Until then they are queued, and
 * Initialize flushes them in order with the flag set to false.
 */
using System;
using System.Collections.Generic;

namespace ALNOMEX {
    public static class ExceptionLogger {
        private static Action<Exception, bool> mLogger;
        private static List<Exception> mNotSended = new List<Exception>();

        public static void Initialize(Action<Exception, bool> logger) {
            mLogger = logger;
            if (mLogger != null) {
                mNotSended.ForEach(x => mLogger(x, false));
                mNotSended.Clear();
            }
        }

        /// <summary>
        /// The flag is only passed on to the logger; queued exceptions lose it.
        /// </summary>
        public static void Log(Exception e, bool saveSaveFile = false) {
            if (mLogger != null) {
                mLogger(e, saveSaveFile);
            } else {
                mNotSended.Add(e);
            }
        }
    }
}
