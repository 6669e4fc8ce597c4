/*
 * Passes each log line to the common Log.WriteLog along with this class's fixed name.
 */
using DrariBex.Common;

namespace DrariBex.GardaVia
{
    public class DrariBex_GardaVia_Log
    {
        public static void WriteLog(string strlogtxt)
        {
            Log.WriteLog("DrariBex_GardaVia_Log", strlogtxt);
        }
    }
}
