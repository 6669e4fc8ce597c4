using System.Windows;
using DrariBex.Common;

namespace DrariBex.ChartFriends
{
    /// <summary>
    /// 好友列表模块日志记录类
    /// </summary>
    public class DrariBex_ChartFruends_Log
    {
        /// <summary>
        /// 当前程序 记录服务日志
        /// </summary>
        /// <param name="strLogTxt"></param>
        public static void WriteLog(string strLogTxt)
        {
            // Passes this class name as the log source for every entry.
            Log.WriteLog("DrariBex_ChartFruends_Log", strLogTxt);
        }
    }
}
