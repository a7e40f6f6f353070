/*
 * Gives every ILogHelper logging calls keyed by its runtime type name. Trace uses that name as the
 * Log.Write group, and error puts it in front of the message.
 */
#define AQUALOG

namespace ALNOMEX
{
    public static class LogHelperExtenstion
    {
        public static void trace(this ILogHelper lh,string format,params string[] args)
        {
            ALNOMEX.Log.Write(lh.GetType().Name,format,args);
        }

        public static void error(this ILogHelper lh, string format, params string[] args)
        {
            ALNOMEX.Log.Error(lh.GetType().Name + ": " + string.Format(format,args));
        }
    }
}
