using System;
using System.Collections.ObjectModel;
using System.Linq;
using GalaSoft.MvvmLight;
using DrariBex.Core.FensaVio.Config;
using DrariBex.Core.GardaVia;
using DrariBex.Core.XMessage;

namespace DrariBex.Contacts.ViewModel
{
    /// <summary>
    /// 最近联系人（会话列表）：每个聊过的联系人或群一项，按最后消息时间排在前面
    /// </summary>
    public class CurrentContactViewModel : ViewModelBase
    {
        /// <summary>
        /// There is one shared instance: InitData fills it after login and Cleanup empties it when
        /// switching user or exiting.
        /// </summary>
        public static readonly CurrentContactViewModel CurrentContactVM = new CurrentContactViewModel();

        private readonly object lockObj = new object();

        /// <summary>
        /// 最近联系人
        /// </summary>
        public ObservableCollection<CheckeMsgModel> CurrentContacts { get; } = new ObservableCollection<CheckeMsgModel>();

        /// <summary>
        /// 登录后初始化：消息中心、工作通知，多身份时还有其他身份
        /// </summary>
        public void InitData()
        {
            // Clearing first means a repeated InitData does not duplicate the fixed entries.
            Cleanup();
            //其他身份的未读消息数与最后消息（Cleanup 已取消注册）
            XMessageManager.MessageMnger.XRegister<string>(this, XMessageType.AddIdentityCount, AddIdentityCount);
            lock (lockObj)
            {
                CurrentContacts.Add(new CheckeMsgModel { Name = "消息中心", MsgType = ContactType.MsgCenter });
                CurrentContacts.Add(new CheckeMsgModel { Name = "工作通知", MsgType = ContactType.WorkNotice });
                if (GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.isMultipleIdentities)
                {
                    CurrentContacts.Add(new CheckeMsgModel { Name = "其他身份", MsgType = ContactType.OtherIdentity });
                }
            }
        }

        /// <summary>
        /// 其他身份的未读消息数与最后消息（"数目;消息"，只有数目时消息不变）
        /// </summary>
        private void AddIdentityCount(string countAndMsg)
        {
            // This runs without lockObj. The OtherIdentity entry exists only for multi-identity
            // logins; without it the message is dropped.
            CheckeMsgModel item = CurrentContacts.FirstOrDefault(p => p.MsgType == ContactType.OtherIdentity);
            if (item == null || countAndMsg == null)
            {
                return;
            }
            // The limit of 2 keeps later ';' in the text. "5;hi" gives count 5 and "hi"; "7" gives
            // count 7 with the message kept; "3;a;b" gives "a;b". A non-numeric count leaves
            // MsgCount alone but still sets the message.
            string[] parts = countAndMsg.Split(new char[] { ';' }, 2);
            int count;
            if (int.TryParse(parts[0], out count))
            {
                item.MsgCount = count;
            }
            if (parts.Length > 1)
            {
                item.Msg = parts[1];
            }
        }

        /// <summary>
        /// 切换用户或退出时清空
        /// </summary>
        public override void Cleanup()
        {
            lock (lockObj)
            {
                CurrentContacts.Clear();
            }
            base.Cleanup();
        }

        /// <summary>
        /// 刷新一个联系人的最后消息，没有则加入，并移到最前
        /// </summary>
        /// <param name="name">名称</param>
        /// <param name="bare">联系人（或群）地址</param>
        /// <param name="isGroup">是否是群</param>
        /// <param name="msgTime">最后消息时间</param>
        /// <param name="msg">最后消息</param>
        /// <param name="msgCount">未读消息数，小于0时不变</param>
        /// <param name="header">头像（为空时不变）</param>
        /// <param name="isClear">清空聊天记录时为true：消息为空也刷新</param>
        public void FreshCurrentContacts(string name, string bare, bool isGroup, DateTime msgTime, string msg, int msgCount = -1, string header = null, bool isClear = false)
        {
            // A blank bare is ignored. An empty message is ignored unless isClear, which lets a
            // cleared history blank the preview.
            if (string.IsNullOrWhiteSpace(bare) || (string.IsNullOrEmpty(msg) && !isClear))
            {
                return;
            }
            lock (lockObj)
            {
                // Fixed entries have a null Bare, so they never match here. Each bare gets at most
                // one item.
                CheckeMsgModel item = CurrentContacts.FirstOrDefault(p => p.Bare == bare);
                if (item == null)
                {
                    item = new CheckeMsgModel
                    {
                        Id = XFMainConfig.GetId(bare),
                        Bare = bare,
                        MsgType = isGroup ? ContactType.GardaViaGroup : ContactType.GardaViaPerson,
                    };
                }
                else
                {
                    // Removing the item and inserting it again at index 0 moves the conversation
                    // to the top.
                    CurrentContacts.Remove(item);
                }
                item.Name = name;
                item.Msg = msg;
                item.MsgTime = msgTime;
                if (msgCount >= 0)
                {
                    item.MsgCount = msgCount;
                }
                if (header != null)
                {
                    item.Header = header;
                }
                CurrentContacts.Insert(0, item);
            }
        }

        /// <summary>
        /// 从最近联系人中移除
        /// </summary>
        /// <param name="bare">联系人（或群）地址</param>
        /// <param name="type">联系人类型</param>
        /// <param name="isRefresh">是否通知列表刷新</param>
        public void RemoveCurrentContacts(string bare, ContactType type, bool isRefresh)
        {
            lock (lockObj)
            {
                // Both the bare and the type must match; an item of another type with the same
                // bare stays.
                CheckeMsgModel item = CurrentContacts.FirstOrDefault(p => p.Bare == bare && p.MsgType == type);
                if (item != null)
                {
                    CurrentContacts.Remove(item);
                }
            }
            if (isRefresh)
            {
                // This is raised after the lock is released. Remove has already notified through
                // the collection.
                RaisePropertyChanged("CurrentContacts");
            }
        }
    }
}
