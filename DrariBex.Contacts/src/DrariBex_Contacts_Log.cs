/*
 * Forwards contact-module log text to the common logger under the fixed name
 * DrariBex_Contacts_Log.
 */
using DrariBex.Common;

namespace DrariBex.Contacts
{
    public class DrariBex_Contacts_Log
    {
        public static void WriteLog(string strLog)
        {
            DrariBex.Common.Log.WriteLog("DrariBex_Contacts_Log", strLog);
        }
    }
}
