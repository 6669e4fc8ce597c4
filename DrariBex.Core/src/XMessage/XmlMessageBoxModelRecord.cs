/*
 * Declares plain data holders for message notifications: group message reminders, new file or
 * folder notices, recent conversation entries and their message counts, and the receipt state of a
 * sent message. They carry public fields and no behavior. Only IsFile and isSaveHistory start as
 * true; every other field has its type's default.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;

namespace DrariBex.Core.XMessage
{
    /// <summary>
    /// 群消息提醒子项模型
    /// </summary>
    public class NotifyMsgRecord
    {
        public string GroupId;
        public string GroupName;
        public string Msg;
        public DateTime Dt;
    }

    /// <summary>
    /// 新建文件提示模型
    /// </summary>
    public class NewFileFolderRecord
    {
        public string ParentId;
        public string Id;
        public bool IsShare;
        public bool IsFile = true;

        /// <summary>
        /// This list starts as null, so the code that creates a record must assign it before
        /// anything reads it.
        /// </summary>
        public List<string> UserIdList;
        public string Name;
    }

    /// <summary>
    /// 最近会话提示模型
    /// </summary>
    public class ConversationRectMsgRecord
    {
        public string Id;
        public string Msg;
    }

    public class ConversationMsgCount
    {
        public string Id;
        public int MsgCount;
    }

    /// <summary>
    /// 消息回复状态记录
    /// </summary>
    public class SendMsgReturnReceiptState
    {
        public string uuid;
        public string userid;
        public bool isgroup;
        public string Msg;
        public ReturnReceiptState state;
        /// <summary>
        /// 是否保存历史记录
        /// </summary>
        public bool isSaveHistory = true;
    }
}
