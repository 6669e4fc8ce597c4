/*
 * Holds one recent-contact row. Identity and display fields are plain properties and raise no
 * change notification, so edits after binding are not shown. The unread count, last message and
 * its time raise PropertyChanged, so bound rows refresh when they change.
 */
using System;
using GalaSoft.MvvmLight;

namespace DrariBex.Contacts.ViewModel
{
    /// <summary>
    /// 最近联系人列表中的一项
    /// </summary>
    public class CheckeMsgModel : ViewModelBase
    {
        /// <summary>
        /// Backing fields for the three notifying properties. Every assignment raises
        /// PropertyChanged, even when the value is unchanged.
        /// </summary>
        private int msgCount;
        private string msg;
        private DateTime msgTime;

        /// <summary>
        /// 联系人（或群）的im id
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 联系人（或群）的地址
        /// </summary>
        public string Bare { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 头像
        /// </summary>
        public string Header { get; set; }

        /// <summary>
        /// 联系人类型
        /// </summary>
        public ContactType MsgType { get; set; }

        /// <summary>
        /// 未读消息数
        /// </summary>
        public int MsgCount
        {
            get { return msgCount; }
            set
            {
                msgCount = value;
                RaisePropertyChanged("MsgCount");
            }
        }

        /// <summary>
        /// 最后一条消息
        /// </summary>
        public string Msg
        {
            get { return msg; }
            set
            {
                msg = value;
                RaisePropertyChanged("Msg");
            }
        }

        /// <summary>
        /// 最后一条消息的时间
        /// </summary>
        public DateTime MsgTime
        {
            get { return msgTime; }
            set
            {
                msgTime = value;
                RaisePropertyChanged("MsgTime");
            }
        }
    }
}
