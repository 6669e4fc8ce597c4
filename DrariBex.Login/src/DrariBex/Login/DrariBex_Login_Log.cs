/*
 * Sends login-module log text to the shared log writer under the DrariBex_Login_Log category.
 */
namespace DrariBex.Login
{
    public class DrariBex_Login_Log
    {
        public static void WriteLog(string strlogtxt)
        {
            DrariBex.Common.Log.WriteLog("DrariBex_Login_Log", strlogtxt);
        }
    }
}
