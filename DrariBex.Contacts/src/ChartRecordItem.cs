namespace DrariBex.Contacts
{
    /// <summary>
    /// 请求同步与某人（或群）最近7天的聊天记录（SendMsg_SyncChartRecordSenven的参数）
    /// </summary>
    public class ChartRecordItem
    {
        /// <summary>
        /// 对方（或群）的im id
        /// </summary>
        public string msg_id;

        /// <summary>
        /// 是否是群
        /// </summary>
        public bool isGroup;
    }
}
