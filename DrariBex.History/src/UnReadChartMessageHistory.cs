/*
 * A database-stored history: the name stays unescaped, normal folders are used, and DeleteHistory
 * returns true without editing files.
 */
using DrariBex.Core;
using DrariBex.Common.Helpers;

namespace DrariBex.History
{
    /// <summary>
    /// 未读消息历史类
    /// </summary>
    public class UnReadChartMessageHistory : MessageHistory
    {
        public UnReadChartMessageHistory(string strUser)
            : base(strUser, true, false)
        {
            
        }
    }
}
