/*
 * Passes log text to Log.WriteLog under the fixed name "DrariBex_Core_Common_Log", so callers
 * supply only the message.
 */
using System.Collections.Concurrent;

using log4net;
using System.Windows;

namespace DrariBex.Common
{
    public class DrariBex_Core_CommonLog
    {
        public static void WriteLog(string strLogText)
        {
            Log.WriteLog("DrariBex_Core_Common_Log",strLogText);
        }
    }
}
