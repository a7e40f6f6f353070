/*
 * Sends messages to static log methods of a Java class through JNI, tagged with mName. Each call
 * creates and disposes its own AndroidJavaClass, and the shared lock lets only one call run at a
 * time.
 */
using UnityEngine;

namespace ALNOMEX {
    internal static class LogAndroid {
        const string mName = "Unity";

        static object mLock = new object();
        static AndroidJavaClass getLog() {
            return new AndroidJavaClass("com.ixvevik.aquapolisgame.Log");
        }

        public static void Log(string msg) {
            lock (mLock) {
                // The using block releases the JNI reference right after the call.
                using (var Logger = getLog()) {
                    Logger.CallStatic("LogInfo", mName, msg);
                }
            }
        }

        public static void LogWarning(string msg) {
            lock (mLock) {
                using (var Logger = getLog()) {
                    Logger.CallStatic("LogWarning", mName, msg);
                }
            }
        }

        public static void LogError(string msg) {
            lock (mLock) {
                using (var Logger = getLog()) {
                    Logger.CallStatic("LogError", mName, msg);
                }
            }
        }
    }
}
