/*
 * Forwards header-module log text to the shared log under a fixed source tag.
 */
namespace DrariBex.Header
{
    public class DrariBex_Header_log
    {
        public static void WriteLog(string strlogtxt)
        {
            DrariBex.Common.Log.WriteLog("DrariBex_Header_log", strlogtxt);
        }
    }
}
