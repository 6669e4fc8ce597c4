namespace DrariBex.Core.Data
{
    /// <summary>
    /// 本地数据库中的一条聊天记录（表 MessageHistory 的一行）
    /// </summary>
    public class DT_MessageHistoryRecord
    {
        /// <summary>
        /// 消息id
        /// </summary>
        public string UUID { get; set; }
        /// <summary>
        /// 发送者
        /// </summary>
        public string UserBare { get; set; }
        /// <summary>
        /// 会话对象（好友或群）
        /// </summary>
        public string ToUserBare { get; set; }
        public string GroupId { get; set; }
        public bool IsSend { get; set; }
        public bool IsDirectory { get; set; }
        public string LocalPath { get; set; }
        public string LocalTime { get; set; }
        /// <summary>
        /// 显示的文字
        /// </summary>
        public string Message { get; set; }
        /// <summary>
        /// 消息类型（GardaViaMsgType）
        /// </summary>
        public string MessageType { get; set; }
        /// <summary>
        /// 消息json
        /// </summary>
        public string Msg { get; set; }
        /// <summary>
        /// MsgType is a separate column from MessageType. DBHelper tests only MessageType (against
        /// "9" and "103"), so the two must not be swapped.
        /// </summary>
        public string MsgType { get; set; }
        public string OfflineFile { get; set; }
        /// <summary>
        /// 已读标记（1 未读，0 已读，-1 系统消息）
        /// </summary>
        public int R { get; set; }
        /// <summary>
        /// 接收时间（DateTimeConverterHelper.DataBaseTimeFormate 格式）
        /// </summary>
        public string ReceivedTimestamp { get; set; }
        public string ShareResult { get; set; }
        public string WithdrawMsg { get; set; }
        public string Extral { get; set; }
    }
}
