using System.Collections.Generic;
using DrariBex.Core.GardaVia;

namespace DrariBex.Core.Data
{
    /// <summary>
    /// 服务器聊天记录同步返回
    /// </summary>
    public class SyncChartRecordMsg
    {
        public bool success;
        public SyncChartRecordItem[] list;
    }

    /// <summary>
    /// 服务器上的一条聊天记录
    /// </summary>
    public class SyncChartRecordItem
    {
        public string msg_id;
        public long fid;
        /// <summary>
        /// scrq below counts seconds, not milliseconds. For example, 86,400 is 1970-01-02 00:00
        /// UTC.
        /// </summary>
        public string name;
        /// <summary>
        /// 消息json（群消息后附带 "[$#" 开头的额外字串）
        /// </summary>
        public string msg;
        /// <summary>
        /// 发送时间（秒，1970年起）
        /// </summary>
        public long scrq;
        /// <summary>
        /// msg 解析出的消息
        /// </summary>
        public GardaViaMsgRecord record;
    }

    /// <summary>
    /// 群消息已读记录同步返回
    /// </summary>
    public class SyncGroupReadedRecordMsg
    {
    }

    /// <summary>
    /// 有聊天记录的日期
    /// </summary>
    public class HasRecordDay
    {
        public string[] list;
    }

    /// <summary>
    /// 通用返回
    /// </summary>
    public class NormalData
    {
        public bool success;
    }

    /// <summary>
    /// 在线状态：用户id -> 在线的终端
    /// </summary>
    public class OnOfflineStatusData
    {
        /// <summary>
        /// The outer key is the user id. The inner dictionary lists that user's online terminals
        /// with untyped values, so each value needs a cast.
        /// </summary>
        public Dictionary<string, Dictionary<string, object>> data;
    }
}
