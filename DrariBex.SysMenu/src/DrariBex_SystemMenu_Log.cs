/*
 * Gives the system menu module one static call that writes text to the shared log under its own
 * log name.
 */
namespace DrariBex.SysMenu
{
    /// <summary>
    /// 系统菜单日志
    /// </summary>
    public class DrariBex_SystemMenu_Log
    {
        public static void WriteLog(string strLogText)
        {
            DrariBex.Common.Log.WriteLog("DrariBex_SystemMenu_Log", strLogText);
        }
    }
}
