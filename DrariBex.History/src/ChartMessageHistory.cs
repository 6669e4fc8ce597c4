/*
 * Chat-message history that adds nothing to MessageHistory; it passes the user address and the
 * database-save flag straight to the base constructor.
 */
namespace DrariBex.History
{
    /// <summary>
    /// 聊天消息历史类
    /// </summary>
    public class ChartMessageHistory : MessageHistory
    {
        public ChartMessageHistory(string strUser, bool isDatabaseSave)
            : base(strUser, isDatabaseSave)
        {

        }
    }
}
