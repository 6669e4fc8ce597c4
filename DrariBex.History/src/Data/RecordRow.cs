using System;

namespace DrariBex.History.Data
{
    /// <summary>
    /// 一条历史消息
    /// </summary>
    [Serializable]
    public class RecordRow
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
        /// 群id
        /// </summary>
        public string Uid { get; set; }
        /// <summary>
        /// Property names are the element names XmlSerializer reads and writes. Renaming one,
        /// including the lowercase receivedTimestamp, stops existing files from filling it.
        /// </summary>
        public bool IsSend { get; set; }
        public bool IsDirectory { get; set; }
        public string LocalPath { get; set; }
        /// <summary>
        /// Kept as text and copied unchanged between the database record and the xml row.
        /// </summary>
        public string LocalTime { get; set; }
        /// <summary>
        /// 消息json
        /// </summary>
        public string Msg { get; set; }
        public string MsgType { get; set; }
        public string OfflineFile { get; set; }
        /// <summary>
        /// 已读标记
        /// </summary>
        public int R { get; set; }
        /// <summary>
        /// 接收时间（1970-01-01 起的毫秒数）
        /// </summary>
        public string receivedTimestamp { get; set; }
        /// <summary>
        /// Copied unchanged between the database record and the xml row.
        /// </summary>
        public string ShareResult { get; set; }
        public string WithdrawMsg { get; set; }
    }
}
